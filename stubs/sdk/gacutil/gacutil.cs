// Stand-in for the SDK's gacutil.exe (see README: stubs/). Mono's own gacutil refuses
// delay-signed assemblies; this one does the one thing GPAssemblyBuilder /e asks of it:
//   gacutil /i <assembly> /f   copies a strongly named assembly into the cache folder
//   %ASSEMBLY_CACHE_DIR%/<name>/<version>__<publickeytoken>/. A delay-signed assembly is taken
//   only when sn -Vr recorded it for skip verification; an installed copy is overwritten.
using System;
using System.IO;
using System.Reflection;

class GacTool
{
    static int Main(string[] args)
    {
        if (args.Length < 2 || args[0] != "/i")
        {
            Console.Error.WriteLine("Usage: gacutil /i <assembly> /f");
            return 1;
        }
        string cache = AssemblyCache.Folder();
        if (cache == null)
            return 1;
        AssemblyName name = AssemblyName.GetAssemblyName(args[1]);
        string entry = AssemblyCache.Entry(name);
        if (entry == null)
        {
            Console.Error.WriteLine("Failure adding assembly to the cache: Attempt to install an assembly without a strong name");
            return 1;
        }
        if (!AssemblyCache.SkipsVerification(cache, entry) && !new Mono.Security.StrongName(name.GetPublicKey()).Verify(args[1]))
        {
            Console.Error.WriteLine("Failure adding assembly to the cache: Strong name signature could not be verified.");
            return 1;
        }
        string target = Path.Combine(cache, name.Name, name.Version + "__" + entry.Substring(entry.IndexOf(',') + 1), Path.GetFileName(args[1]));
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        File.Copy(args[1], target, true);
        Console.WriteLine("Assembly successfully added to the cache");
        return 0;
    }
}
