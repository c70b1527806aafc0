// Stand-in for the SDK's sn.exe (see README: stubs/). Mono's own sn refuses delay-signed
// assemblies; this one does the one thing GPAssemblyBuilder /e asks of it:
//   sn -Vr <assembly>   records the assembly for skip verification in
//                       %ASSEMBLY_CACHE_DIR%/skipverification.txt ("name,publickeytoken").
using System;
using System.IO;
using System.Reflection;

class StrongNameTool
{
    static int Main(string[] args)
    {
        if (args.Length != 2 || args[0] != "-Vr")
        {
            Console.Error.WriteLine("Usage: sn -Vr <assembly>");
            return 1;
        }
        string cache = Environment.GetEnvironmentVariable("ASSEMBLY_CACHE_DIR");
        if (string.IsNullOrEmpty(cache))
        {
            Console.Error.WriteLine("ASSEMBLY_CACHE_DIR is not set.");
            return 1;
        }
        AssemblyName name = AssemblyName.GetAssemblyName(args[1]);
        byte[] token = name.GetPublicKeyToken();
        if (token == null || token.Length == 0)
        {
            Console.Error.WriteLine("{0} is not a strongly named assembly.", args[1]);
            return 1;
        }
        string entry = name.Name + "," + BitConverter.ToString(token).Replace("-", "").ToLowerInvariant();
        Directory.CreateDirectory(cache);
        string list = Path.Combine(cache, "skipverification.txt");
        if (!File.Exists(list) || Array.IndexOf(File.ReadAllLines(list), entry) < 0)
            File.AppendAllText(list, entry + Environment.NewLine);
        Console.WriteLine("Verification entry added for assembly '{0}'", entry);
        return 0;
    }
}
