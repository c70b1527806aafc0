/*
 * Tests the project template wizard and LinkFileUtility against Moq mocks of the EnvDTE object
 * model. Property bags are backed by plain dictionaries, so each test reads back the values the
 * code wrote. The wizard is created by reflection from the package's assembly using its full type
 * name, then driven through IWizard's RunStarted and ProjectFinishedGenerating in that order. The
 * link repair test points the package's ArcGISInstall setting at a directory of its own by
 * rewriting the assembly's .config file, and writes the saved text back afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.Integration.VS2005;
using ESRI.ArcGIS.Integration.VS2005.DeployLinkedFile;
using EnvDTE;
using Microsoft.VisualStudio.TemplateWizard;
using Moq;
using VSLangProj;
using Xunit;

namespace Tests
{
    /// <summary>The project template wizard and the linked DLL repair.</summary>
    public class ProjectWizardTests
    {
        /// <summary>
        /// A buildable configuration whose Properties read from and write into the given
        /// dictionary, so the test sees what the wizard set on that configuration.
        /// </summary>
        private static Configuration Config(Dictionary<string, object> values)
        {
            Mock<Configuration> config = new Mock<Configuration>();
            config.SetupGet(c => c.Properties).Returns(Dte.Properties(values));
            config.SetupGet(c => c.IsBuildable).Returns(true);
            return config.Object;
        }

        [Fact]
        public void ANewClassLibraryIsRegisteredForCOMAndDebugsTheApplication()
        {
            // Each value starts as false or null, so the asserts can only pass on what the wizard
            // wrote.
            Dictionary<string, object> debug = new Dictionary<string, object> { { "RegisterForComInterop", false }, { "StartAction", null }, { "StartProgram", null } };
            Dictionary<string, object> release = new Dictionary<string, object> { { "RegisterForComInterop", false }, { "StartAction", null }, { "StartProgram", null } };
            Dictionary<string, object> projectProps = new Dictionary<string, object>
            {
                { "ProjectType", (int)prjProjectType.prjProjectTypeLocal },
                { "OutputType", (int)prjOutputType.prjOutputTypeLibrary },
                { "ComVisible", false },
            };
            Mock<Project> project = Dte.Project(Dte.CSharpKind, projectProps, null);
            Configuration debugConfig = Config(debug), releaseConfig = Config(release);
            Mock<ConfigurationManager> configs = new Mock<ConfigurationManager>();
            // The lambda hands out a fresh enumerator on each call, so every foreach over the
            // manager starts from the first configuration.
            configs.Setup(c => c.GetEnumerator()).Returns(() => new ArrayList { debugConfig, releaseConfig }.GetEnumerator());
            // Lookups by name are set up only for the Any CPU platform.
            configs.Setup(c => c.Item("Debug", "Any CPU")).Returns(debugConfig);
            configs.Setup(c => c.Item("Release", "Any CPU")).Returns(releaseConfig);
            project.SetupGet(p => p.ConfigurationManager).Returns(configs.Object);

            IWizard wizard = (IWizard)Activator.CreateInstance(typeof(PackageUtility).Assembly.GetType("ESRI.ArcGIS.Integration.VS2005.ProjectWizard"));
            // COM registration and the debug application are switched on while licensing and
            // references are off; Desktop with ArcMap selects the program to start.
            wizard.RunStarted(null, new Dictionary<string, string>
            {
                { "$RegisterForCOM$", "true" }, { "$SetDebugApp$", "true" }, { "$LicenseInit$", "false" }, { "$AddReference$", "false" },
                { "$ArcGISProduct$", "Desktop" }, { "$ArcGISApp$", "ArcMap" },
            }, WizardRunKind.AsNewProject, null);
            wizard.ProjectFinishedGenerating(project.Object);

            // Both configurations get COM registration, and the project itself is made ComVisible.
            Assert.Equal(true, debug["RegisterForComInterop"]);
            Assert.Equal(true, release["RegisterForComInterop"]);
            Assert.Equal(true, projectProps["ComVisible"]);
            Assert.Equal(prjStartAction.prjStartActionProgram, release["StartAction"]);
            // The start program is ArcMap.exe in the install's Bin folder.
            Assert.Equal(Path.Combine(InstallConfiguration.ArcGISInstallBin, "ArcMap.exe"), debug["StartProgram"]);
        }

        [Fact]
        public void TheWizardBacksOutOfAnythingButANewProject()
        {
            IWizard wizard = (IWizard)Activator.CreateInstance(typeof(PackageUtility).Assembly.GetType("ESRI.ArcGIS.Integration.VS2005.ProjectWizard"));

            // AsNewItem is not a new project, so RunStarted backs out by throwing
            // WizardBackoutException; an empty replacement dictionary is enough for this case.
            Assert.Throws<WizardBackoutException>(() => wizard.RunStarted(null, new Dictionary<string, string>(), WizardRunKind.AsNewItem, null));
        }

        /// <summary>
        /// A linked physical file with one file name, path, and the given CopyToOutputDirectory
        /// state. Its Remove records the path in removed, so the test can see which links were
        /// dropped.
        /// </summary>
        private static Mock<ProjectItem> LinkedDll(string path, uint copyState, List<string> removed)
        {
            Mock<ProjectItem> item = new Mock<ProjectItem>();
            item.SetupGet(i => i.Kind).Returns(EnvDTE.Constants.vsProjectItemKindPhysicalFile);
            item.SetupGet(i => i.FileCount).Returns(1);
            item.Setup(i => i.get_FileNames(1)).Returns(path);
            item.SetupGet(i => i.Properties).Returns(Dte.Properties(new Dictionary<string, object> { { "IsLink", true }, { "CopyToOutputDirectory", copyState } }));
            item.Setup(i => i.Remove()).Callback(() => removed.Add(path));
            return item;
        }

        [Fact]
        public void ABrokenLinkIsPointedAtTheInstallAndAGoodOneLeftAlone()
        {
            // An install of this test's own, named by the package's setting while the test runs.
            string install = Toolboxes.NewDir();
            // Bin under this install holds the DLL that the broken link should be pointed at.
            Directory.CreateDirectory(Path.Combine(install, "Bin"));
            string dllName = "native.dll";
            string installed = Path.Combine(install, "Bin", dllName);
            string good = Path.Combine(Toolboxes.NewDir(), "good.dll");
            // The good link's target exists on disk, unlike the broken link's target under
            // /old/install/Bin.
            File.WriteAllText(good, "");
            File.WriteAllText(installed, "");
            // The package's settings live in its assembly's .config file. The finally block writes
            // the saved text back even when an assert fails.
            string config = typeof(PackageUtility).Assembly.Location + ".config";
            string settings = File.ReadAllText(config);
            System.Xml.XmlDocument changed = new System.Xml.XmlDocument();
            changed.LoadXml(settings);
            ((System.Xml.XmlElement)changed.SelectSingleNode("//appSettings/add[@key='ArcGISInstall']")).SetAttribute("value", install);
            changed.Save(config);
            try
            {
                List<string> removed = new List<string>();
                Mock<ProjectItems> items = new Mock<ProjectItems>();
                Mock<ProjectItem> broken = LinkedDll(Path.Combine("/old/install/Bin", dllName), 1, removed);
                Mock<ProjectItem> fine = LinkedDll(good, 1, removed);
                // Only the broken item is given a Collection, the ProjectItems that the
                // replacement is added to.
                broken.SetupGet(i => i.Collection).Returns(items.Object);
                items.Setup(i => i.GetEnumerator()).Returns(() => new ArrayList { broken.Object, fine.Object }.GetEnumerator());
                Dictionary<string, object> added = new Dictionary<string, object> { { "BuildAction", null }, { "CopyToOutputDirectory", null } };
                Mock<ProjectItem> newItem = new Mock<ProjectItem>();
                newItem.SetupGet(i => i.Properties).Returns(Dte.Properties(added));
                // AddFromFile answers only for the installed path, so newItem comes back only if
                // the repair adds exactly that file.
                items.Setup(i => i.AddFromFile(installed)).Returns(newItem.Object);
                Mock<Project> project = Dte.Project(Dte.CSharpKind, new Dictionary<string, object>(), null);
                project.SetupGet(p => p.ProjectItems).Returns(items.Object);

                LinkFileUtility.RepairBrokenDllLinks(project.Object, false);

                // Only the broken link is removed; the good one is left in place.
                Assert.Equal(new[] { Path.Combine("/old/install/Bin", dllName) }, removed.ToArray());
                items.Verify(i => i.AddFromFile(installed), Times.Once());
                // The replacement is set to copy to the output directory always.
                Assert.Equal(VSLangProj80.__COPYTOOUTPUTSTATE.COPYTOOUTPUTSTATE_Always, added["CopyToOutputDirectory"]);
            }
            finally
            {
                File.WriteAllText(config, settings);
            }
        }

        [Fact]
        public void DeviceProjectsAreKnownByKindOrFlavour()
        {
            string dir = Toolboxes.NewDir();
            string flavoured = Path.Combine(dir, "Device.csproj");
            // ProjectTypeGuids lists a second GUID ahead of the C# kind. The check reads this
            // project file through the project's FullName.
            File.WriteAllText(flavoured, "<Project><PropertyGroup><ProjectTypeGuids>{4D628B5B-2FBC-4AA6-8C16-197242AEB884};{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}</ProjectTypeGuids></PropertyGroup></Project>");
            string desktop = Path.Combine(dir, "Desktop.csproj");
            File.WriteAllText(desktop, "<Project><PropertyGroup><OutputType>Exe</OutputType></PropertyGroup></Project>");
            // This project is identified by its Kind string alone and has no file.
            Mock<Project> device = Dte.Project("{20D4826A-C6FA-45db-90F4-C717570B9F32}", new Dictionary<string, object>(), null);
            // This one has the C# kind, so only its project file can mark it as a device project.
            Mock<Project> byFlavour = Dte.Project(Dte.CSharpKind, new Dictionary<string, object>(), null);
            byFlavour.SetupGet(p => p.FullName).Returns(flavoured);
            Mock<Project> plain = Dte.Project(Dte.CSharpKind, new Dictionary<string, object>(), null);
            plain.SetupGet(p => p.FullName).Returns(desktop);

            Assert.True(LinkFileUtility.IsDeviceProject(device.Object));
            Assert.True(LinkFileUtility.IsDeviceProject(byFlavour.Object));
            // The plain project has the C# kind and no ProjectTypeGuids, so it is not a device
            // project.
            Assert.False(LinkFileUtility.IsDeviceProject(plain.Object));
        }
    }
}
