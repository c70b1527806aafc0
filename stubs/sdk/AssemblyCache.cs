// Shared by the sn and gacutil stand-ins (see README: stubs/): the cache folder setting and the
// skip-verification list in it.
using System;
using System.IO;
using System.Reflection;

static class AssemblyCache
{
    /// <summary>%ASSEMBLY_CACHE_DIR%, or null (with a message) when it is not set.</summary>
    public static string Folder()
    {
        string cache = Environment.GetEnvironmentVariable("ASSEMBLY_CACHE_DIR");
        if (string.IsNullOrEmpty(cache))
            Console.Error.WriteLine("ASSEMBLY_CACHE_DIR is not set.");
        return string.IsNullOrEmpty(cache) ? null : cache;
    }

    public static string SkipVerificationList(string cache)
    {
        return Path.Combine(cache, "skipverification.txt");
    }

    /// <summary>True when sn -Vr recorded the entry for skip verification.</summary>
    public static bool SkipsVerification(string cache, string entry)
    {
        string list = SkipVerificationList(cache);
        return File.Exists(list) && Array.IndexOf(File.ReadAllLines(list), entry) >= 0;
    }

    /// <summary>"name,publickeytoken" of a strongly named assembly, or null.</summary>
    public static string Entry(AssemblyName name)
    {
        byte[] token = name.GetPublicKeyToken();
        if (token == null || token.Length == 0)
            return null;
        return name.Name + "," + BitConverter.ToString(token).Replace("-", "").ToLowerInvariant();
    }
}
