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
        string cache = AssemblyCache.Folder();
        if (cache == null)
            return 1;
        string entry = AssemblyCache.Entry(AssemblyName.GetAssemblyName(args[1]));
        if (entry == null)
        {
            Console.Error.WriteLine("{0} is not a strongly named assembly.", args[1]);
            return 1;
        }
        Directory.CreateDirectory(cache);
        if (!AssemblyCache.SkipsVerification(cache, entry))
            File.AppendAllText(AssemblyCache.SkipVerificationList(cache), entry + Environment.NewLine);
        Console.WriteLine("Verification entry added for assembly '{0}'", entry);
        return 0;
    }
}
