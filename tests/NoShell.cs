using System;
using HarmonyLib;
using Microsoft.VisualStudio.Shell;

namespace Tests
{
    /// <summary>
    /// The host without its shell: Package.GetGlobalService answers null, as the IDE does for a
    /// service it lacks (under Mono the host's own would load WPF and throw). The package then
    /// reads its own PackageResources.
    /// </summary>
    public class NoShell
    {
        static NoShell()
        {
            new Harmony("tests.noshell").Patch(AccessTools.Method(typeof(Package), "GetGlobalService", new[] { typeof(Type) }),
                new HarmonyMethod(typeof(NoShell), nameof(Prefix)));
        }

        private static bool Prefix(ref object __result)
        {
            __result = null;
            return false;
        }
    }
}
