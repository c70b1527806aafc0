/*
 * Builds throwaway fixtures for the tests. It finds the repository root by climbing from the test
 * binary's folder and makes uniquely named temporary folders. Param strings feed Tool, Tool
 * strings feed Write, and Write puts them in a toolbox file. Run then starts the console program
 * under mono in a work folder, with environment variables pointing it at the given install folder,
 * the SDK folder under stubs and a gac cache inside that work folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests
{
    /// <summary>Temporary folders, toolboxes in the stand-in's XML, and runs of the console program.</summary>
    internal static class Toolboxes
    {
        /// <summary>
        /// Computed once, when the class is first used, and every other path here hangs off it. If
        /// no ancestor folder holds stubs, GetDirectoryName eventually returns null, Path.Combine
        /// throws, and the type fails to initialize.
        /// </summary>
        public static readonly string RepoRoot = FindRoot();

        public static string Install
        {
            get { return Path.Combine(RepoRoot, "stubs", "install"); }
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one parent at a time until a folder containing stubs is found, e.g.
            // bin/Debug, then bin, then the root.
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public static string NewDir()
        {
            // Eight hex characters of a new GUID make a clash between tests unlikely, e.g.
            // gp3f9a1c07 under the temp path.
            string dir = Path.Combine(Path.GetTempPath(), "gp" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Param(string name, string dataType, string direction = "Input", string type = "Required")
        {
            // Values go into single-quoted attributes as they are, so they must hold no quotes or
            // angle brackets. The name also prefixes the display name, e.g. z_factor gives
            // 'z_factor label'.
            return string.Format("<parameter name='{0}' displayName='{0} label' dataType='{1}' direction='{2}' type='{3}'/>", name, dataType, direction, type);
        }

        public static string Tool(string name, string metadata, params string[] parameters)
        {
            // A null metadata leaves the attribute out entirely rather than writing an empty one.
            // Parameters are concatenated in the order given.
            return string.Format("<tool name='{0}' description='{0} tool.'{1}>{2}</tool>", name,
                metadata == null ? "" : " metadata='" + metadata + "'", string.Concat(parameters));
        }

        /// <summary>Slope reads Slope_3d.xml of the install; Buffer has no metadata.</summary>
        public static readonly string[] TwoTools =
        {
            Tool("Slope", "Slope_3d.xml", Param("in_raster", "GPRasterLayer"), Param("out_raster", "DERasterDataset", "Output"),
                Param("output_measurement", "GPString", type: "Optional"), Param("z_factor", "GPDouble", type: "Optional")),
            Tool("Buffer", null, Param("in_features", "GPFeatureLayer"), Param("distance", "GPLong"),
                Param("dissolve", "GPBoolean", type: "Optional")),
        };

        public static string Write(string dir, string fileName, string alias, params string[] tools)
        {
            string path = Path.Combine(dir, fileName);
            // Overwrites any file of that name. Tools are joined, as given, inside a single
            // toolbox element.
            File.WriteAllText(path, string.Format("<toolbox alias='{0}'>{1}</toolbox>", alias, string.Concat(tools)));
            return path;
        }

        /// <summary>Runs GPAssemblyBuilder.exe as a user does and returns what it printed.</summary>
        public static string Run(string workDir, string installDir, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GPAssemblyBuilder.exe");
            // Each argument is wrapped in double quotes with a trailing space, so arguments
            // containing spaces stay whole.
            ProcessStartInfo psi = new ProcessStartInfo("mono", string.Concat(new[] { exe }.Concat(args).Select(a => "\"" + a + "\" ")));
            psi.WorkingDirectory = workDir;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            // MONO_IOMAP=all lets mono resolve paths regardless of case and backslashes.
            psi.Environment["MONO_IOMAP"] = "all";
            psi.Environment["ARCGIS_INSTALL_DIR"] = installDir;
            psi.Environment["VS90COMNTOOLS"] = Path.Combine(RepoRoot, "stubs", "sdk", "Microsoft.NET", "SDK", "v2.0");
            psi.Environment["ASSEMBLY_CACHE_DIR"] = Path.Combine(workDir, "gac");
            using (Process proc = Process.Start(psi))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // pipe. Standard error is not redirected, so only standard output is returned.
                string output = proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
                return output;
            }
        }
    }
}
