// Stand-in for the GIS install's ESRI.ArcGIS.ADF assembly (see README: stubs/): the component
// category utility classes. Register adds the class key's "Implemented Categories" entry of the
// category, Unregister removes it.
using Microsoft.Win32;

namespace ESRI.ArcGIS.ADF.CATIDs
{
    internal static class Category
    {
        public static void Register(string regKey, string catID)
        {
            Registry.SetValue(regKey + "\\Implemented Categories\\" + catID, "", "");
        }

        public static void Unregister(string regKey, string catID)
        {
            string key = regKey.Substring(regKey.IndexOf('\\') + 1) + "\\Implemented Categories";
            using (RegistryKey categories = Registry.ClassesRoot.OpenSubKey(key, true))
            {
                if (categories != null)
                    categories.DeleteSubKeyTree(catID, false);
            }
        }
    }

    public static class MxCommands
    {
        public const string CATID = "{BB6548F1-DD6A-44AE-8F01-847E60D3F436}";
        public static void Register(string regKey) { Category.Register(regKey, CATID); }
        public static void Unregister(string regKey) { Category.Unregister(regKey, CATID); }
    }

    public static class GxCommands
    {
        public const string CATID = "{8F3F4A48-DEC2-4138-A0BD-C3ECC8F1AFA2}";
        public static void Register(string regKey) { Category.Register(regKey, CATID); }
        public static void Unregister(string regKey) { Category.Unregister(regKey, CATID); }
    }

    public static class ControlsCommands
    {
        public const string CATID = "{349E13F9-53ED-4012-B15F-7E84F4680522}";
        public static void Register(string regKey) { Category.Register(regKey, CATID); }
        public static void Unregister(string regKey) { Category.Unregister(regKey, CATID); }
    }

    public static class MxExtension
    {
        public const string CATID = "{17814360-69F4-43E8-AAA3-C9D4E1F44866}";
        public static void Register(string regKey) { Category.Register(regKey, CATID); }
        public static void Unregister(string regKey) { Category.Unregister(regKey, CATID); }
    }
}
