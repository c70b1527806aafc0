// Stand-in for the GIS install's runtime binding (see README: stubs/). The install folder is read
// from the environment variable ARCGIS_INSTALL_DIR; without it no runtime is bound (null).
namespace ESRI.ArcGIS
{
    public static class RuntimeManager
    {
        public static RuntimeInfo ActiveRuntime
        {
            get
            {
                string path = System.Environment.GetEnvironmentVariable("ARCGIS_INSTALL_DIR");
                return string.IsNullOrEmpty(path) ? null : new RuntimeInfo(path.TrimEnd('/', '\\'));
            }
        }
    }

    public class RuntimeInfo
    {
        internal RuntimeInfo(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
