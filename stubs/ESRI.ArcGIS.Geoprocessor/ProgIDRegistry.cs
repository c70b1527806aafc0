// Stand-in for COM activation by ProgID (see README: stubs/). Mono's Type.GetTypeFromProgID always
// throws, so the stand-in's ProgID classes are registered for it with a Harmony patch.
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace ESRI.ArcGIS.Geoprocessing
{
    internal static class ProgIDRegistry
    {
        private static readonly Dictionary<string, Type> s_classes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "esriGeoprocessing.ToolboxWorkspaceFactory.1", typeof(ToolboxWorkspaceFactory) },
            { "esriGeoprocessing.GeoProcessor", typeof(GeoProcessor) },
        };

        private static bool s_installed;

        /// <summary>Patches every Type.GetTypeFromProgID overload once.</summary>
        public static void Install()
        {
            lock (s_classes)
            {
                if (s_installed)
                    return;
                Harmony harmony = new Harmony("stubs.progid");
                MethodInfo prefix = typeof(ProgIDRegistry).GetMethod("GetTypeFromProgIDPrefix", BindingFlags.Static | BindingFlags.NonPublic);
                foreach (MethodInfo method in typeof(Type).GetMethods(BindingFlags.Static | BindingFlags.Public))
                    if (method.Name == "GetTypeFromProgID")
                        harmony.Patch(method, new HarmonyMethod(prefix));
                s_installed = true;
            }
        }

        private static bool GetTypeFromProgIDPrefix(object[] __args, ref Type __result)
        {
            Type type;
            // A matched ProgID maps straight to a managed class here, whereas
            // Type.GetTypeFromProgID on Windows looks the ProgID up in the COM registry; returning
            // false makes Harmony skip the original method.
            if (__args[0] is string progID && s_classes.TryGetValue(progID, out type))
            {
                __result = type;
                return false;
            }
            return true;
        }

        public static object Create(string progID)
        {
            Type type;
            if (!s_classes.TryGetValue(progID, out type))
                throw new ArgumentException("Class " + progID + " is not registered.");
            return Activator.CreateInstance(type);
        }
    }
}
