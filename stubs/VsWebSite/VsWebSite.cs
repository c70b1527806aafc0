// Stand-in for Visual Studio's VsWebSite interop types (not served; see README: stubs/). The host
// implements them; only the members the package calls are here.
namespace VsWebSite
{
    /// <summary>EnvDTE.Project.Object of a web site project.</summary>
    public interface VSWebSite
    {
        AssemblyReferences References { get; }
    }

    public interface AssemblyReferences
    {
        int Count { get; }

        /// <summary>By 1-based index or by name.</summary>
        AssemblyReference Item(object index);

        AssemblyReference AddFromFile(string bstrPath);
    }

    public interface AssemblyReference
    {
        string Name { get; }
        string StrongName { get; }
        string FullPath { get; }
        void Remove();
    }
}
