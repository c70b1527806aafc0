/*
 * Drives the library call that builds an assembly from a toolbox. Each test fills a
 * GPAssemblyIDEUtilArgs and calls CreateAssemblyFromToolbox on a new GPAssemblyIDEUtil. Success
 * shows in the return value and in the out lists of skipped tools and required references.
 * Failures and cancellation come back in the args object's hasError, errorMessage and cancelled
 * fields. The cancel test presses Cancel on the progress dialog from a background thread.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using GPAssemblyBuilderLib;
using Xunit;

namespace Tests
{
    /// <summary>The library call the Visual Studio package makes; it shows the progress dialog (run under Xvfb).</summary>
    public class GPAssemblyIDEUtilTests
    {
        /// <summary>
        /// Points the library at the test install before anything is built, writes a toolbox from
        /// the given tool definitions, and fills in a fixed assembly name, namespace, output folder
        /// and four-part version. Tests change single fields afterwards to provoke errors.
        /// </summary>
        private static GPAssemblyIDEUtilArgs Args(string dir, params string[] tools)
        {
            Environment.SetEnvironmentVariable("ARCGIS_INSTALL_DIR", Toolboxes.Install);
            GPAssemblyIDEUtilArgs args = new GPAssemblyIDEUtilArgs();
            args.toolbox = Toolboxes.Write(dir, "Ide Tools.tbx", "ide", tools);
            args.assemblyName = "IdeTools";
            args.namespaceName = "Ide.Tools";
            args.outputDirectory = dir;
            args.version = "1.2.3.4";
            return args;
        }

        private static bool Create(GPAssemblyIDEUtilArgs args, out ArrayList unadded, out ArrayList references)
        {
            return new GPAssemblyIDEUtil().CreateAssemblyFromToolbox(args, out unadded, out references);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("localhost")]
        public void BuildsTheAssemblyLocallyAndThroughTheServer(string machine)
        {
            string dir = Toolboxes.NewDir();
            // Two valid tools plus one with an untyped parameter: the build is still expected to
            // succeed, with the broken tool returned in unadded.
            GPAssemblyIDEUtilArgs args = Args(dir, Toolboxes.TwoTools[0], Toolboxes.TwoTools[1], "<tool name='Broken'><parameter name='x'/></tool>");
            // Null builds in-process, while localhost goes through the server path; both are
            // expected to give identical results.
            args.remoteMachine = machine;

            Assert.True(Create(args, out ArrayList unadded, out ArrayList references), args.errorMessage);

            Assert.False(args.hasError);
            Assert.Equal(new[] { "Broken" }, unadded.ToArray());
            // These are the assemblies a project using the result has to reference, in this order.
            Assert.Equal(new[] { "System.dll", "System.Xml.dll", "ESRI.ArcGIS.Geoprocessor.dll" }, references.ToArray());
            Assert.True(File.Exists(Path.Combine(dir, "IdeTools.xml")));
            Assert.True(File.Exists(Path.Combine(dir, "IdeTools.dll.config")));
            Assembly asm = Assembly.LoadFrom(Path.Combine(dir, "IdeTools.dll"));
            Assert.Equal(new Version(1, 2, 3, 4), asm.GetName().Version);
            Type buffer = asm.GetType("Ide.Tools.Buffer");
            // Buffer's two-argument constructor takes the required input and the distance.
            // Distance is an int property, so 5 is passed as an int.
            Assert.Equal("Buffer", buffer.GetProperty("ToolName").GetValue(Activator.CreateInstance(buffer, "roads", 5)));
        }

        [Theory]
        [InlineData("name", ".bad is not a valid assembly name.")]
        [InlineData("namespace", "1ns is not a valid namespace name.")]
        [InlineData("empty", "No tools found in toolbox.")]
        [InlineData("broken", "Failed to generate classes from geoprocessing tools.")]
        [InlineData("duplicate", "in_rows")]
        [InlineData("server", "Could not connect to gis-server.")]
        public void ErrorsComeBackInTheArguments(string mistake, string message)
        {
            string dir = Toolboxes.NewDir();
            string[] tools = { Toolboxes.TwoTools[1] };
            // Each case starts from valid args and breaks exactly one thing: an empty toolbox,
            // only an untyped tool, a tool declaring in_rows twice (the message names the
            // duplicate), or an unreachable server name.
            if (mistake == "empty")
                tools = new string[0];
            else if (mistake == "broken")
                tools = new[] { "<tool name='Broken'><parameter name='x'/></tool>" };
            else if (mistake == "duplicate")
                tools = new[] { Toolboxes.Tool("Twice", null, Toolboxes.Param("in_rows", "GPString"), Toolboxes.Param("in_rows", "GPString")) };
            GPAssemblyIDEUtilArgs args = Args(dir, tools);
            if (mistake == "name")
                args.assemblyName = ".bad";
            else if (mistake == "namespace")
                args.namespaceName = "1ns";
            else if (mistake == "server")
                args.remoteMachine = "gis-server";

            // A failure returns false and sets hasError with a message, and it is not reported as
            // a cancel.
            Assert.False(Create(args, out ArrayList unadded, out ArrayList references));

            Assert.True(args.hasError);
            Assert.Contains(message, args.errorMessage);
            Assert.False(args.cancelled);
        }
    

        [Fact]
        public void CancelStopsTheWorkAtTheNextTool()
        {
            // Five hundred tools make the build run long enough for Cancel to arrive while tools
            // are still being processed.
            string[] tools = new string[500];
            for (int i = 0; i < tools.Length; i++)
                tools[i] = Toolboxes.Tool("Tool" + i, null, Toolboxes.Param("in_rows", "GPString"));
            GPAssemblyIDEUtilArgs args = Args(Toolboxes.NewDir(), tools);
            System.Threading.Thread canceller = new System.Threading.Thread(() =>
            {
                // Presses Cancel as soon as the progress dialog is up.
                while (true)
                {
                    // OpenForms is read from this thread, so a form can be seen before its handle
                    // exists. Only a created and visible progress dialog is acted on.
                    foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                        if (form is GenAssemProgress && form.IsHandleCreated && form.Visible)
                        {
                            // Setting DialogResult on a modal form closes it. Invoke runs the
                            // change on the form's own UI thread, as WinForms requires.
                            form.Invoke(new Action(() => form.DialogResult = System.Windows.Forms.DialogResult.Cancel));
                            return;
                        }
                    System.Threading.Thread.Sleep(1);
                }
            });
            // As a background thread, it cannot keep the test process alive if the dialog never
            // appears.
            canceller.IsBackground = true;
            canceller.Start();

            Assert.False(Create(args, out ArrayList unadded, out ArrayList references));

            // A cancelled build returns false, sets cancelled and writes no assembly.
            Assert.True(args.cancelled);
            Assert.False(File.Exists(Path.Combine(args.outputDirectory, "IdeTools.dll")));
        }
    }
}
