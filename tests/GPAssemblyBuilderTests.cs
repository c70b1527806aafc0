/*
 * Exercises the toolbox-to-assembly command line from end to end. Each test writes toolbox files
 * into a fresh directory with the Toolboxes helpers. It then runs the builder with a working
 * directory, an install root and an argument list, and checks the returned output text and the
 * files left behind. Built assemblies are loaded by reflection to check generated classes,
 * property types, constructors and the toolbox metadata each class reports. The XML documentation
 * and .dll.config files are read back with XPath. Other tests cover the options, signing with full
 * and public-only keys, building every toolbox of an install, and the messages printed for bad
 * input.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Xunit;

namespace Tests
{
    public class GPAssemblyBuilderTests
    {
        [Fact]
        public void NoArgumentsPrintsTheUsage()
        {
            // Only the working directory and install root are passed, so the argument list is
            // empty. The usage text is then expected to name both the toolbox argument and the /k
            // key option.
            string output = Toolboxes.Run(Toolboxes.NewDir(), Toolboxes.Install);
            Assert.Contains("GPAssemblyBuilder <toolbox name>", output);
            Assert.Contains("/k", output);
        }

        [Fact]
        public void BuildsOneClassPerToolIntoTheCurrentDirectory()
        {
            // The folder's name needs escaping in the config file.
            string dir = Path.Combine(Toolboxes.NewDir(), "R&D");
            Directory.CreateDirectory(dir);
            // The toolbox file name contains a space, and the assembly asserted below is
            // MyTools.dll, so the space is dropped when the assembly and namespace names are
            // formed.
            Toolboxes.Write(dir, "My Tools.tbx", "mytools", Toolboxes.TwoTools);

            // A relative toolbox name and no /o: everything lands in the current directory.
            string output = Toolboxes.Run(dir, Toolboxes.Install, "My Tools.tbx");

            Assert.Contains("Built MyTools.dll successfully.", output);
            XmlDocument config = new XmlDocument();
            // The config file records the absolute toolbox folder. It only loads as XML if the &
            // in R&D was escaped, and the attribute read back must equal the unescaped path.
            config.Load(Path.Combine(dir, "MyTools.dll.config"));
            Assert.Equal(dir, config.SelectSingleNode("configuration/toolbox/@directory").Value);

            Assembly asm = Assembly.LoadFrom(Path.Combine(dir, "MyTools.dll"));
            Type slope = asm.GetType("MyTools.Slope");
            // Each tool parameter becomes a property whose type follows the parameter's data type.
            // The raster input is untyped (object), the measurement choice is a string, and the
            // numeric parameters are double or int.
            Assert.Equal(typeof(object), slope.GetProperty("in_raster").PropertyType);
            Assert.Equal(typeof(string), slope.GetProperty("output_measurement").PropertyType);
            Assert.Equal(typeof(double), slope.GetProperty("z_factor").PropertyType);
            Assert.Equal(typeof(int), asm.GetType("MyTools.Buffer").GetProperty("distance").PropertyType);
            Assert.Equal(typeof(string), asm.GetType("MyTools.Buffer").GetProperty("dissolve").PropertyType);

            // Passing two arguments selects the constructor for the required parameters. The
            // four-element ParameterInfo shows that Slope has two more parameters, left null.
            object tool = Activator.CreateInstance(slope, "dem", "slope_out");
            Assert.Equal("dem", slope.GetProperty("in_raster").GetValue(tool));
            Assert.Equal(new object[] { "dem", "slope_out", null, null }, (object[])slope.GetProperty("ParameterInfo").GetValue(tool));
            // ToolboxName keeps the file name exactly as given, with its space and extension,
            // although the namespace and class names were formed without them.
            Assert.Equal("My Tools.tbx", slope.GetProperty("ToolboxName").GetValue(tool));
            Assert.Equal("Slope", slope.GetProperty("ToolName").GetValue(tool));
            Assert.Equal("mytools", slope.GetProperty("Alias").GetValue(tool));
            // With the generated config in place, ToolboxDirectory reports the folder the assembly
            // was built in, which is the same path written into MyTools.dll.config.
            Assert.Equal(dir, slope.GetProperty("ToolboxDirectory").GetValue(tool));

            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(dir, "MyTools.xml"));
            // Documentation members use the ID prefixes T: for the class and P: for each property.
            // A parameter's text ends with its direction and whether it is required or optional.
            Assert.Contains("The input surface raster. (In, Required)", doc.SelectSingleNode("//member[@name='P:MyTools.Slope.in_raster']").InnerText);
            Assert.Contains("Identifies the slope", doc.SelectSingleNode("//member[@name='T:MyTools.Slope']").InnerText);
            Assert.Contains("dissolve label (in, Optional)", doc.SelectSingleNode("//member[@name='P:MyTools.Buffer.dissolve']").InnerText);
        }

        [Fact]
        public void ToolboxDirectoryComesFromTheConfigFile()
        {
            string dir = Toolboxes.NewDir();
            Toolboxes.Write(dir, "Moved.tbx", "moved", Toolboxes.TwoTools);
            // /a sets only the assembly name. The namespace still comes from the toolbox, which is
            // why the type is looked up as Moved.Buffer.
            Toolboxes.Run(dir, Toolboxes.Install, "Moved.tbx", "/a:MovedTools");
            // The config is overwritten after the build, so the asserted value shows that
            // ToolboxDirectory is read from the config at run time rather than fixed at build
            // time.
            File.WriteAllText(Path.Combine(dir, "MovedTools.dll.config"), "<configuration><toolbox directory=\"/srv/toolboxes\"/></configuration>");

            Type buffer = Assembly.LoadFrom(Path.Combine(dir, "MovedTools.dll")).GetType("Moved.Buffer");
            Assert.Equal("/srv/toolboxes", buffer.GetProperty("ToolboxDirectory").GetValue(Activator.CreateInstance(buffer)));
        }

        [Fact]
        public void OptionsNameVersionSignAndWriteTheSource()
        {
            string dir = Toolboxes.NewDir();
            string outDir = Path.Combine(dir, "out");
            Directory.CreateDirectory(outDir);
            string tbx = Toolboxes.Write(dir, "Tools.tbx", "t", Toolboxes.TwoTools);
            string key = Path.Combine(dir, "key.snk");
            // A fresh 1024-bit RSA key pair, exported with its private part as a CSP blob, serves
            // as the strong-name key file.
            File.WriteAllBytes(key, new System.Security.Cryptography.RSACryptoServiceProvider(1024).ExportCspBlob(true));

            // Every option is used at once: /a with a .dll suffix, /n for the namespace, /o for
            // the output folder, /v for the version, /k for the key and /f, whose effect is the
            // .cs file asserted next.
            Toolboxes.Run(dir, Toolboxes.Install, tbx, "/a:Custom.Tools.dll", "/n:Company.Geo", "/o:" + outDir, "/v:2.1", "/k:" + key, "/f");

            // The .dll suffix given to /a is not doubled: the source is Custom.Tools.cs and the
            // assembly is Custom.Tools.dll.
            Assert.True(File.Exists(Path.Combine(outDir, "Custom.Tools.cs")));
            AssemblyName name = AssemblyName.GetAssemblyName(Path.Combine(outDir, "Custom.Tools.dll"));
            // The two-part version 2.1 is filled out with zeros to 2.1.0.0.
            Assert.Equal(new Version(2, 1, 0, 0), name.Version);
            Assert.NotEmpty(name.GetPublicKeyToken());
            Assert.NotNull(Assembly.LoadFrom(Path.Combine(outDir, "Custom.Tools.dll")).GetType("Company.Geo.Slope"));

            // Silent, into the output folder named relative to the current one: prints nothing.
            Assert.Equal("", Toolboxes.Run(dir, Toolboxes.Install, tbx, "/s", "/a:Quiet", "/o:out"));
            // The relative /o:out resolves against the working directory, so the files land in the
            // same folder as the absolute outDir used above.
            Assert.True(File.Exists(Path.Combine(outDir, "Quiet.dll")));
            Assert.True(File.Exists(Path.Combine(outDir, "Quiet.dll.config")));
        }

        [Fact]
        public void DelaySignsWithAPublicKeyOnly()
        {
            string dir = Toolboxes.NewDir();
            string tbx = Toolboxes.Write(dir, "Tools.tbx", "t", Toolboxes.TwoTools);
            string publicKey = Path.Combine(dir, "public.snk");
            // The key file holds only a public key, taken from the install, so /d (delay signing)
            // lets the build succeed while the assembly still carries a public key token.
            File.Copy(Path.Combine(Toolboxes.Install, "SharedArcGIS", "DepFiles", "ArcGIS", "KeyFiles", "esriPublicKey.snk"), publicKey);

            string output = Toolboxes.Run(dir, Toolboxes.Install, tbx, "/k:" + publicKey, "/d");

            Assert.Contains("successfully", output);
            Assert.NotEmpty(AssemblyName.GetAssemblyName(Path.Combine(dir, "Tools.dll")).GetPublicKeyToken());
        }

        [Fact]
        public void AllToolboxesOfTheInstallAreBuiltSignedAndInstalled()
        {
            string dir = Toolboxes.NewDir();
            // Mono's mcs loses a key file path that CodeDom splits (over 80 characters): keep it short.
            string install = Path.Combine(dir, "i");
            // The whole install tree is copied so that building and installing into it leaves
            // Toolboxes.Install untouched. Each target path is the file's path with the
            // Toolboxes.Install prefix replaced by the short copy root.
            foreach (string file in Directory.GetFiles(Toolboxes.Install, "*", SearchOption.AllDirectories))
            {
                string target = install + file.Substring(Toolboxes.Install.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }

            // With /e and no toolbox name, every toolbox of the given install is built into its
            // DotNet/Toolboxes folder.
            string output = Toolboxes.Run(dir, install, "/e");
            Assert.DoesNotContain("Failed", output);

            string[] built = Directory.GetFiles(Path.Combine(install, "DotNet", "Toolboxes"), "*.dll").Select(Path.GetFileName).OrderBy(n => n).ToArray();
            // Exactly three assemblies are expected, one per toolbox of the install, each named
            // with the same prefix followed by the toolbox name.
            Assert.Equal(new[] { "ESRI.ArcGIS.Analyst3DTools.dll", "ESRI.ArcGIS.DataManagementTools.dll", "ESRI.ArcGIS.SampleTools.dll" }, built);
            AssemblyName name = AssemblyName.GetAssemblyName(Path.Combine(install, "DotNet", "Toolboxes", "ESRI.ArcGIS.Analyst3DTools.dll"));
            // Without /v, the version of each built assembly equals the version of the builder
            // library itself.
            Assert.Equal(typeof(GPAssemblyBuilderLib.GPUtils).Assembly.GetName().Version, name.Version);
            // The token is formatted as lower-case hex without dashes; for example, bytes AB-01
            // become ab01. This is the form in which it appears in the verification list and in
            // the cache folder name.
            string token = BitConverter.ToString(name.GetPublicKeyToken()).Replace("-", "").ToLowerInvariant();
            Assert.Contains("ESRI.ArcGIS.Analyst3DTools," + token, File.ReadAllLines(Path.Combine(dir, "gac", "skipverification.txt")));
            // The install step places each assembly under the gac folder of the working directory,
            // laid out as name/version__token/name.dll.
            Assert.True(File.Exists(Path.Combine(dir, "gac", "ESRI.ArcGIS.SampleTools", name.Version + "__" + token, "ESRI.ArcGIS.SampleTools.dll")));
        }

        [Fact]
        public void AllToolboxesAsSourceKeepTheKeyForEveryToolbox()
        {
            string dir = Toolboxes.NewDir();
            string install = Path.Combine(dir, "i");
            Directory.CreateDirectory(Path.Combine(install, "ArcToolbox", "Toolboxes"));
            Toolboxes.Write(Path.Combine(install, "ArcToolbox", "Toolboxes"), "A.tbx", "a", Toolboxes.TwoTools);
            Toolboxes.Write(Path.Combine(install, "ArcToolbox", "Toolboxes"), "B.tbx", "b", Toolboxes.TwoTools);
            string key = Path.Combine(dir, "key.snk");
            File.WriteAllBytes(key, new System.Security.Cryptography.RSACryptoServiceProvider(1024).ExportCspBlob(true));

            // /e combined with /f and /k: each toolbox gets its own source file and its own signed
            // assembly, so the key has to apply to every toolbox and not only the first.
            Toolboxes.Run(dir, install, "/e", "/f", "/k:" + key);

            foreach (string name in new[] { "ESRI.ArcGIS.A", "ESRI.ArcGIS.B" })
            {
                Assert.True(File.Exists(Path.Combine(install, "DotNet", "Toolboxes", name + ".cs")));
                Assert.NotEmpty(AssemblyName.GetAssemblyName(Path.Combine(install, "DotNet", "Toolboxes", name + ".dll")).GetPublicKeyToken());
            }
        }

        /// <summary>
        /// Each case packs its argument list into one string split on '|'. Every mistake must print
        /// its message and must leave no Tools.dll behind.
        /// </summary>
        [Theory]
        [InlineData("Tools.txt", "\"Tools.txt\" is not a valid toolbox")]
        [InlineData("Missing.tbx", "Missing.tbx does not exist")]
        [InlineData("Tools.tbx|/v:1.x", "\"1.x\" is not a valid version.")]
        [InlineData("Tools.tbx|/x:1", "\"/x:1\" is not a recognized option.")]
        [InlineData("Tools.tbx|/o", "\"/o\" requires a value")]
        [InlineData("Tools.tbx|/a:.Tools", "\".Tools\" is not a valid assembly name.")]
        [InlineData("Tools.tbx|/n:1Geo", "\"1Geo\" is not a valid namespace name.")]
        public void MistakesAreReported(string args, string message)
        {
            string dir = Toolboxes.NewDir();
            Toolboxes.Write(dir, "Tools.tbx", "t", Toolboxes.TwoTools);
            File.WriteAllText(Path.Combine(dir, "Tools.txt"), "");

            string output = Toolboxes.Run(dir, Toolboxes.Install, args.Split('|'));

            Assert.Contains(message, output);
            Assert.False(File.Exists(Path.Combine(dir, "Tools.dll")));
        }

        [Fact]
        public void AToolThatCannotBeOpenedIsSkipped()
        {
            string dir = Toolboxes.NewDir();
            // The second sample tool is kept next to a tool whose parameter has no data type,
            // which the builder cannot turn into a class.
            Toolboxes.Write(dir, "Tools.tbx", "t", Toolboxes.TwoTools[1], "<tool name='Broken'><parameter name='x'/></tool>");

            string output = Toolboxes.Run(dir, Toolboxes.Install, "Tools.tbx");

            // The failing tool is reported as toolbox:tool and skipped, and the build of the
            // remaining tool still succeeds.
            Assert.Contains("Failed to add tool Tools:Broken", output);
            Assert.Contains("Built Tools.dll successfully.", output);
        }
    }
}
