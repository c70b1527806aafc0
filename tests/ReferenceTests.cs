/*
 * These tests drive the ArcGIS reference commands (IDEWorker, the AddReferences dialog,
 * AddGPToolboxRef and CodePump) against Moq mocks of the Visual Studio automation objects.
 * ProjectReference and ProjectWith build a C# project whose References collection can be
 * enumerated and searched by name, and the tests then recover that collection with Mock.Get to set
 * up or verify Add. In the dialog tests, a task from User.Answers works the form while ShowDialog
 * blocks. Values captured in that task are asserted only after the dialog has closed. The Ctrl
 * test patches Control.ModifierKeys through Harmony and reads the static ctrlHeld flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ESRI.ArcGIS.Integration.VS2005;
using EnvDTE;
using EnvDTE80;
using Moq;
using VSLangProj;
using VSLangProj80;
using VsWebSite;
using Xunit;

namespace Tests
{
    /// <summary>ArcGIS references of a project or web site, their cached namespaces and the using directives.</summary>
    public class ReferenceTests : IClassFixture<NoShell>
    {
        /// <summary>
        /// Public key token given to every ArcGIS reference mocked here.
        /// OnlyReferencesWithTheInstallsTokenAreArcGISReferences sets a different token on a
        /// non-ArcGIS library and expects it to be excluded.
        /// </summary>
        private const string EsriToken = "8fc3cc631e44ad86";

        /// <summary>
        /// Full path the code under test must use for an assembly in the install's .NET folder. For
        /// example, "ESRI.ArcGIS.ADF" gives that folder plus "ESRI.ArcGIS.ADF.dll". Add and
        /// AddFromFile are verified against exactly this string.
        /// </summary>
        private static string DotNet(string name)
        {
            return Path.Combine(InstallConfiguration.ArcGISInstallDotNet(ArcGISProduct.Unknown), name + ".dll");
        }

        /// <summary>
        /// SpecificVersion uses SetupProperty, so a value the code under test writes is kept and
        /// can be asserted afterwards; the other properties are fixed.
        /// </summary>
        private static Mock<Reference3> ProjectReference(string name, string token, bool specificVersion)
        {
            Mock<Reference3> reference = new Mock<Reference3>();
            // The initial value lets a test check that the code under test clears it, as the first
            // test does when starting from true.
            reference.SetupProperty(r => r.SpecificVersion, specificVersion);
            // The interop interfaces declare their members again: the code reads them through Reference.
            Mock<Reference> asReference = reference.As<Reference>();
            asReference.SetupGet(r => r.Name).Returns(name);
            asReference.SetupGet(r => r.Path).Returns(DotNet(name));
            asReference.SetupGet(r => r.Type).Returns(prjReferenceType.prjReferenceTypeAssembly);
            asReference.SetupGet(r => r.PublicKeyToken).Returns(token);
            return reference;
        }

        /// <summary>
        /// Any name not set up for Find gets Moq's default null, which is how the code under test
        /// sees that a reference is missing and must be added.
        /// </summary>
        private static Mock<Project> ProjectWith(params Mock<Reference3>[] existing)
        {
            Mock<References> references = new Mock<References>();
            List<Reference> list = new List<Reference>();
            foreach (Mock<Reference3> reference in existing)
            {
                list.Add(reference.Object);
                // The cast is needed because Name is set up on the Reference view of the mock, not
                // on Reference3.
                references.Setup(r => r.Find(((Reference)reference.Object).Name)).Returns(reference.Object);
            }
            // The lambda builds a fresh enumerator on each call, so the references can be walked
            // more than once.
            references.Setup(r => r.GetEnumerator()).Returns(() => list.GetEnumerator());
            Mock<VSProject> vsProject = new Mock<VSProject>();
            vsProject.SetupGet(p => p.References).Returns(references.Object);
            // The VSProject mock becomes the project's Object; tests read it back as
            // (VSProject)project.Object.Object.
            return Dte.Project(Dte.CSharpKind, new Dictionary<string, object>(), vsProject.Object);
        }

        /// <summary>The references command: the dialog filled from the project and answered by the user; OK updates the project.</summary>
        private static DialogResult References(Project project, Task user)
        {
            // The dialog is disposed by the using block even when an assertion in the caller fails
            // afterwards.
            using (AddReferences dialog = new AddReferences(ArcGISProduct.Unknown, ArcGISApp.None, null))
            {
                // The dialog is filled from the project before it is shown, so it opens with the
                // project's existing references.
                dialog.FillNamespaceInfo(project, false);
                // ShowDialog blocks until the answering task clicks Finish or closes the form.
                DialogResult result = dialog.ShowDialog();
                // The answering task is handed to User.Answered only after the modal loop has
                // ended, and before the result is acted on.
                User.Answered(user);
                // Only OK writes namespaces back to the project; tests that just close the dialog
                // leave the project untouched.
                if (result == DialogResult.OK)
                    dialog.UpdateImportNamespaces(project);
                return result;
            }
        }

        [Fact]
        public void ProjectReferencesAreResolvedInTheInstallWithoutSpecificVersion()
        {
            Mock<Reference3> existing = ProjectReference("ESRI.ArcGIS.System", EsriToken, true);
            Mock<Project> project = ProjectWith(existing);
            // The References mock is recovered from the built project so that Add can be set up
            // and verified.
            Mock<References> references = Mock.Get(((VSProject)project.Object.Object).References);
            Mock<Reference3> added = ProjectReference("ESRI.ArcGIS.ADF", EsriToken, true);
            // Add returns a reference mock, so the code under test can clear SpecificVersion on
            // the newly added reference too.
            references.Setup(r => r.Add(DotNet("ESRI.ArcGIS.ADF"))).Returns(added.Object);

            IDEWorker.AddReferences(project.Object, new StringCollection { "ESRI.ArcGIS.System", "ESRI.ArcGIS.ADF" }, false);

            references.Verify(r => r.Add(It.IsAny<string>()), Times.Once());
            Assert.False(existing.Object.SpecificVersion);
            Assert.False(added.Object.SpecificVersion);
        }

        [Fact]
        public void TheReferenceDialogOffersTheInstalledProductsAssembliesAndAddsThemWithTheirNamespaces()
        {
            Mock<Project> project = ProjectWith();
            Mock<References> references = Mock.Get(((VSProject)project.Object.Object).References);
            List<string> added = new List<string>();
            // Every path passed to Add is recorded; returning null means there is no added
            // reference to adjust.
            references.Setup(r => r.Add(It.IsAny<string>())).Callback((string path) => added.Add(path)).Returns((Reference)null);
            Dictionary<string, object> globals = new Dictionary<string, object>();
            Mock<Globals> projectGlobals = new Mock<Globals>();
            // Globals is backed by a dictionary, so the namespace cache written by the dialog can
            // be read back and asserted.
            projectGlobals.Setup(g => g.get_VariableExists(It.IsAny<string>())).Returns((string name) => globals.ContainsKey(name));
            // The indexer setter stores each value under its name, replacing any earlier value.
            projectGlobals.SetupSet(g => g[It.IsAny<string>()] = It.IsAny<object>()).Callback((string name, object value) => globals[name] = value);
            project.SetupGet(p => p.Globals).Returns(projectGlobals.Object);
            // These variables are filled inside the answering task and asserted only after the
            // dialog has returned.
            string[][] groups = null;
            string[] namespaces = null;
            Task user = User.Answers<AddReferences>(dialog =>
            {
                // The picker opens on its default view: the assemblies by product feature.
                ReferencePicker picker = User.Find<ReferencePicker>(dialog, "referencePicker1");
                MultiSelectTreeView tree = User.Find<MultiSelectTreeView>(picker, "tvwAssems");
                // Each top-level node becomes its own text followed by its children's texts, e.g.
                // { "Desktop ArcCatalog", "ESRI.ArcGIS.ADF", ... }.
                groups = tree.Nodes.Cast<TreeNode>().Select(g => new[] { g.Text }.Concat(g.Nodes.Cast<TreeNode>().Select(n => n.Text)).ToArray()).ToArray();
                // The node is looked up by key; the assertion below shows its children as ADF,
                // AxControls, Geoprocessor, System, SystemUI.
                TreeNode engine = tree.Nodes["Engine (Core)"];
                engine.Expand();
                // Children 0 and 3 are ADF and System, which are the two paths expected in added.
                foreach (TreeNode assembly in new[] { engine.Nodes[0], engine.Nodes[3] })
                {
                    tree.SelectedNode = assembly;
                    // Each assembly is selected and then added through the picker's Add button,
                    // one at a time.
                    User.Find<Button>(picker, "btnAdd").PerformClick();
                }
                // Both chosen assemblies are listed in the tree: removing the unlisted ones keeps them.
                User.Find<ListView>(picker, "lvwSelected").ContextMenuStrip.Items["removeNotListedToolStripMenuItem"].PerformClick();
                // Tab 1 holds the namespace list built from the chosen assemblies.
                User.Find<TabControl>(dialog, "tabControl1").SelectedIndex = 1;
                ListView namespaceList = User.Find<ListView>(dialog, "lvwNamespace");
                namespaces = namespaceList.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                // Every namespace offered is checked, so all of them are written to the cache.
                foreach (ListViewItem item in namespaceList.Items)
                    item.Checked = true;
                User.Find<Button>(dialog, "btnFinish").PerformClick();
            });

            // The result must be OK so that UpdateImportNamespaces runs inside References.
            Assert.Equal(DialogResult.OK, References(project.Object, user));

            // The stand-in install has the Desktop and Engine kits: the default features of these two only.
            Assert.Equal(new[]
            {
                new[] { "Desktop ArcCatalog", "ESRI.ArcGIS.ADF", "ESRI.ArcGIS.System", "ESRI.ArcGIS.SystemUI" },
                new[] { "Desktop ArcMap", "ESRI.ArcGIS.ADF", "ESRI.ArcGIS.System", "ESRI.ArcGIS.SystemUI" },
                new[] { "Engine (Core)", "ESRI.ArcGIS.ADF", "ESRI.ArcGIS.AxControls", "ESRI.ArcGIS.Geoprocessor", "ESRI.ArcGIS.System", "ESRI.ArcGIS.SystemUI" },
            }, groups);
            // The paths are sorted before comparing, so the order in which Add was called does not
            // matter.
            Assert.Equal(new[] { DotNet("ESRI.ArcGIS.ADF"), DotNet("ESRI.ArcGIS.System") }, added.OrderBy(p => p).ToArray());
            // Only the assemblies' own namespaces are offered, none made by the compiler.
            Assert.Equal(new[] { "ESRI.ArcGIS.ADF.CATIDs", "ESRI.ArcGIS.esriSystem" }, namespaces);
            // The cache stores the checked namespaces joined by '|', in the order the list showed
            // them.
            Assert.Equal("ESRI.ArcGIS.ADF.CATIDs|ESRI.ArcGIS.esriSystem", globals[AddReferences.EsriImportCache]);
            // The cache variable must also be marked to persist with the project.
            projectGlobals.Verify(g => g.set_VariablePersists(AddReferences.EsriImportCache, true));
        }

        [Fact]
        public void ARemovedReferenceTakesItsImportsAlong()
        {
            Mock<Reference3> system = ProjectReference("ESRI.ArcGIS.System", EsriToken, true);
            Mock<Project> project = ProjectWith(system);
            List<string> imports = new List<string> { "System", "ESRI.ArcGIS.esriSystem" };
            Mock<Imports> projectImports = new Mock<Imports>();
            // Imports is backed by a list, so removals made through Remove show up in the asserted
            // contents.
            projectImports.SetupGet(i => i.Count).Returns(() => imports.Count);
            // Enumeration runs over a copy, so the code under test can remove items while
            // iterating without the list's enumerator throwing.
            projectImports.Setup(i => i.GetEnumerator()).Returns(() => imports.ToList().GetEnumerator());
            projectImports.Setup(i => i.Remove(It.IsAny<object>())).Callback((object ns) => imports.Remove((string)ns));
            Mock.Get((VSProject)project.Object.Object).SetupGet(p => p.Imports).Returns(projectImports.Object);
            Task user = User.Answers<AddReferences>(dialog =>
            {
                User.Find<TabControl>(dialog, "tabControl1").SelectedIndex = 1;
                TreeView references = User.Find<TreeView>(dialog, "tvwReferences");
                // The first child under ProjectReferences is System, the only reference this
                // project has.
                references.SelectedNode = references.Nodes["ProjectReferences"].Nodes[0];
                // btnRemove is looked up inside the split container's first panel.
                User.Find<Button>(User.Find<SplitContainer>(dialog, "splitContainer1").Panel1, "btnRemove").PerformClick();
                User.Find<Button>(dialog, "btnFinish").PerformClick();
            });

            Assert.Equal(DialogResult.OK, References(project.Object, user));

            // The removal is verified on the Reference view of the mock, where Remove is declared.
            system.As<Reference>().Verify(r => r.Remove());
            Assert.Equal(new[] { "System" }, imports);
        }

        /// <summary>Clicks an item of a drop-down: Mono's PerformClick does not raise the owner's DropDownItemClicked, and the check mark changes after it.</summary>
        private static void Click(ToolStrip strip, string dropDown, string item)
        {
            ToolStripDropDownItem owner = (ToolStripDropDownItem)strip.Items[dropDown];
            ToolStripMenuItem clicked = (ToolStripMenuItem)owner.DropDownItems[item];
            // OnDropDownItemClicked is protected, so it is invoked through reflection on the
            // owner, with the clicked item in the event args.
            typeof(ToolStripDropDownItem).GetMethod("OnDropDownItemClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(owner, new object[] { new ToolStripItemClickedEventArgs(clicked) });
            // The check mark is flipped only after the owner's handler has run, and only for items
            // that toggle on click.
            if (clicked.CheckOnClick)
                clicked.Checked = !clicked.Checked;
        }

        [Fact]
        public void TheAlphabeticalListDropsTheAssembliesOfAnUncheckedFeatureOrBlock()
        {
            List<string[]> shown = new List<string[]>();
            Task user = User.Answers<AddReferences>(dialog =>
            {
                ReferencePicker picker = User.Find<ReferencePicker>(dialog, "referencePicker1");
                MultiSelectTreeView tree = User.Find<MultiSelectTreeView>(picker, "tvwAssems");
                ToolStrip strip = User.Find<ToolStrip>(picker, "toolStripAssem");
                // In the alphabetical view, the top-level nodes are assembly names, so each call
                // records the visible list.
                Action look = () => shown.Add(tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                ((ToolStripButton)strip.Items["alphaButton"]).PerformClick();
                look();
                // Unchecking Engine (Core) leaves only Desktop's assemblies, so AxControls and
                // Geoprocessor disappear from the second list.
                Click(strip, "engineToolStripDropDownButton", "Engine (Core)");
                look();
                // The building block filter, its groups rebuilt, then listed alphabetically.
                Click(User.Find<ToolStrip>(picker, "statusStripFilter"), "stripBtnFilter", "blockToolStripMenuItem");
                ((ToolStripButton)strip.Items["groupButton"]).PerformClick();
                ((ToolStripButton)strip.Items["alphaButton"]).PerformClick();
                // After the filter switches to building blocks and the view is rebuilt, the full
                // list of five is back.
                look();
                // Unchecking Mapping removes only AxControls, giving the fourth list.
                Click(strip, "blockDropDown", "Mapping");
                look();
                // The dialog is closed rather than finished, so nothing is written to the project.
                dialog.Close();
            });

            Mock<Project> project = ProjectWith();
            // Globals gets a loose mock whose members answer with defaults when the dialog reads
            // them.
            project.SetupGet(p => p.Globals).Returns(Mock.Of<Globals>());
            References(project.Object, user);

            string[] all = { "ESRI.ArcGIS.ADF", "ESRI.ArcGIS.AxControls", "ESRI.ArcGIS.Geoprocessor", "ESRI.ArcGIS.System", "ESRI.ArcGIS.SystemUI" };
            // Desktop's features hold neither the Engine controls nor the geoprocessor; the Mapping block holds the controls alone.
            Assert.Equal(new[] { all, all.Except(new[] { "ESRI.ArcGIS.AxControls", "ESRI.ArcGIS.Geoprocessor" }).ToArray(), all,
                all.Except(new[] { "ESRI.ArcGIS.AxControls" }).ToArray() }, shown);
        }

        /// <summary>Ctrl held down: the tests have no keyboard, so Control.ModifierKeys answers Ctrl while this is set.</summary>
        private static bool ctrlHeld;

        /// <summary>
        /// A Harmony prefix. While ctrlHeld is set, it writes Keys.Control into __result and
        /// returns false, so the original getter is skipped. Otherwise it returns true and the real
        /// getter runs.
        /// </summary>
        private static bool HeldKeys(ref Keys __result)
        {
            if (ctrlHeld)
                __result = Keys.Control;
            return !ctrlHeld;
        }

        [Fact]
        public void ACtrlClickOnTheSelectedAssemblyTakesItOutOfTheSelection()
        {
            // The patch stays in place after this test; with ctrlHeld false, ModifierKeys behaves
            // as usual.
            new HarmonyLib.Harmony("tests.ctrl").Patch(HarmonyLib.AccessTools.PropertyGetter(typeof(Control), nameof(Control.ModifierKeys)),
                new HarmonyLib.HarmonyMethod(typeof(ReferenceTests), nameof(HeldKeys)));
            List<TreeNode> selected = null;
            bool highlighted = true;
            Task user = User.Answers<AddReferences>(dialog =>
            {
                MultiSelectTreeView tree = User.Find<MultiSelectTreeView>(User.Find<ReferencePicker>(dialog, "referencePicker1"), "tvwAssems");
                tree.Nodes["Engine (Core)"].Expand();
                TreeNode assembly = tree.Nodes["Engine (Core)"].Nodes[0];
                // The node is made the selection first, so the Ctrl-click lands on an already
                // selected assembly.
                tree.SelectedNode = assembly;
                // The flag is set only around the click; finally clears it even if the invoke
                // throws, so later code sees the real keys again.
                ctrlHeld = true;
                try
                {
                    // The click the tree view raises for the mouse.
                    typeof(TreeView).GetMethod("OnNodeMouseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(assembly, MouseButtons.Left, 1, 0, 0) });
                }
                finally
                {
                    ctrlHeld = false;
                }
                // The selection and the highlight colour are read inside the task, while the
                // dialog is still open.
                selected = tree.SelectedNodes.ToList();
                highlighted = assembly.BackColor == System.Drawing.SystemColors.Highlight;
                dialog.Close();
            });

            Mock<Project> project = ProjectWith();
            project.SetupGet(p => p.Globals).Returns(Mock.Of<Globals>());
            References(project.Object, user);

            // The Ctrl-click must leave nothing selected and the node no longer painted in the
            // highlight colour.
            Assert.Empty(selected);
            Assert.False(highlighted);
        }

        [Fact]
        public void TheToolboxCommandReferencesTheToolboxAssemblyAndListsTheToolsLeftOut()
        {
            // The install folder for the toolbox command is taken from this environment variable.
            Environment.SetEnvironmentVariable("ARCGIS_INSTALL_DIR", Toolboxes.Install);
            string projectDir = Toolboxes.NewDir();
            // The toolbox holds one tool from Toolboxes.TwoTools plus a tool named Broken, which
            // is expected to be left out.
            string toolbox = Toolboxes.Write(Toolboxes.NewDir(), "Road Tools.tbx", "roads", Toolboxes.TwoTools[1], "<tool name='Broken'><parameter name='x'/></tool>");
            Mock<References> references = new Mock<References>();
            List<string> added = new List<string>();
            references.Setup(r => r.Add(It.IsAny<string>())).Callback((string path) => added.Add(path)).Returns((Reference)null);
            // FullPath has a trailing separator; the built assembly is expected in this directory.
            Mock<Project> project = Dte.Project(Dte.CSharpKind, new Dictionary<string, object> { { "FullPath", projectDir + Path.DirectorySeparatorChar } },
                Mock.Of<VSProject>(p => p.References == references.Object));
            Mock<DTE> ide = new Mock<DTE>();
            // One selected item whose project is the mocked one; GetSelectedProject reads the
            // project from it.
            ide.Setup(d => d.SelectedItems.Count).Returns(1);
            ide.Setup(d => d.SelectedItems.Item(1).Project).Returns(project.Object);
            string[] leftOut = null;
            // The error list records the names of the tools left out and is then accepted.
            Task errors = User.Answers<AddToolboxErrors>(list =>
            {
                leftOut = list.Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray();
                list.AcceptButton.PerformClick();
            });
            Task user = User.Answers<AddGPToolboxRef>(dialog =>
            {
                User.Find<TextBox>(dialog, "tbToolbox").Text = toolbox;
                // Signing is turned off in the dialog before Next is pressed.
                User.Find<CheckBox>(dialog, "cbSignAssembly").Checked = false;
                // Without a version the assembly cannot be built.
                TextBox version = User.Find<TextBox>(dialog, "tbAssemblyVersion");
                string typed = version.Text;
                // With the version emptied, Next must be disabled; restoring the typed text
                // enables it again.
                version.Text = "";
                Assert.False(User.Find<Button>(dialog, "btnNext").Enabled);
                version.Text = typed;
                User.Find<Button>(dialog, "btnNext").PerformClick();
            });

            using (AddGPToolboxRef dialog = new AddGPToolboxRef(ide.Object))
            {
                DialogResult result = dialog.ShowDialog();
                // Both answering tasks are handed to User.Answered: the wizard's and the error
                // list's, which opens while the wizard is shown.
                User.Answered(user);
                User.Answered(errors);
                Assert.Equal(DialogResult.OK, result);
                // The references come from the dialog's AssembliesToAdd and are added to the
                // project found through the selection.
                IDEWorker.AddReferences(IDEWorker.GetSelectedProject(ide.Object, true), dialog.AssembliesToAdd, false);
            }

            Assert.Equal(new[] { "Broken" }, leftOut);
            // The assembly's name comes from "Road Tools.tbx" without the space, and it holds the
            // type RoadTools.Buffer.
            string built = Path.Combine(projectDir, "RoadTools.dll");
            Assert.NotNull(System.Reflection.Assembly.LoadFrom(built).GetType("RoadTools.Buffer"));
            // Backslashes are turned into the platform separator, so the recorded path compares
            // equal on any OS.
            Assert.Equal(built, Path.GetFullPath(added[0].Replace('\\', Path.DirectorySeparatorChar)));
            // After the built assembly come System, System.Xml and the geoprocessor assembly, in
            // this order.
            Assert.Equal(new[] { "System.dll", "System.Xml.dll", "ESRI.ArcGIS.Geoprocessor.dll" }, added.Skip(1).Select(Path.GetFileName).ToArray());
        }

        [Fact]
        public void WebSiteReferencesAreAddedFromTheInstallFiles()
        {
            Mock<AssemblyReferences> references = new Mock<AssemblyReferences>();
            Mock<VSWebSite> site = new Mock<VSWebSite>();
            site.SetupGet(s => s.References).Returns(references.Object);
            // A project of this kind whose Object is a VSWebSite; references are added through
            // AddFromFile.
            Mock<Project> project = Dte.Project("{E24C65DC-7377-472b-9ABA-BC803B73C61A}", new Dictionary<string, object>(), site.Object);

            IDEWorker.AddReferences(project.Object, new StringCollection { "ESRI.ArcGIS.SystemUI" }, false);

            // AddFromFile must receive the install path exactly once for the one assembly
            // requested.
            references.Verify(r => r.AddFromFile(DotNet("ESRI.ArcGIS.SystemUI")), Times.Once());
        }

        [Fact]
        public void OnlyReferencesWithTheInstallsTokenAreArcGISReferences()
        {
            // Other.Lib carries a different token, so only ESRI.ArcGIS.System is reported.
            Mock<Project> project = ProjectWith(ProjectReference("ESRI.ArcGIS.System", EsriToken, false), ProjectReference("Other.Lib", "b77a5c561934e089", false));
            Assert.Equal(new[] { "ESRI.ArcGIS.System" }, IDEWorker.GetESRIReferences(project.Object, false).ToArray());

            Mock<AssemblyReferences> references = new Mock<AssemblyReferences>();
            references.SetupGet(r => r.Count).Returns(2);
            // Web site references carry their token inside the strong name; only the first one
            // ends with EsriToken.
            string[] strongNames = { "ESRI.ArcGIS.Carto, Version=9.3.0.0, Culture=neutral, PublicKeyToken=" + EsriToken, "System.Web, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" };
            for (int i = 0; i < 2; i++)
            {
                Mock<AssemblyReference> reference = new Mock<AssemblyReference>();
                reference.SetupGet(r => r.StrongName).Returns(strongNames[i]);
                // The name is the part of the strong name before the first comma, e.g.
                // "ESRI.ArcGIS.Carto".
                reference.SetupGet(r => r.Name).Returns(strongNames[i].Split(',')[0]);
                // Items are looked up by a one-based index, so i = 0 is registered as Item(1).
                references.Setup(r => r.Item(i + 1)).Returns(reference.Object);
            }
            Mock<VSWebSite> site = new Mock<VSWebSite>();
            site.SetupGet(s => s.References).Returns(references.Object);

            // The same check on a web site project reports only Carto.
            Assert.Equal(new[] { "ESRI.ArcGIS.Carto" }, IDEWorker.GetESRIReferences(Dte.Project("", new Dictionary<string, object>(), site.Object).Object, false).ToArray());
        }

        [Fact]
        public void CachedNamespacesAreThoseOfTheArcGISReferences()
        {
            Mock<Project> project = ProjectWith(ProjectReference("ESRI.ArcGIS.System", EsriToken, false));
            Mock<Globals> globals = new Mock<Globals>();
            // Only the cache variable exists; every other name answers false.
            globals.Setup(g => g.get_VariableExists(AddReferences.EsriImportCache)).Returns(true);
            globals.Setup(g => g.get_VariableExists(It.Is<string>(s => s != AddReferences.EsriImportCache))).Returns(false);
            globals.SetupGet(g => g[It.IsAny<string>()]).Returns("ESRI.ArcGIS.esriSystem|ESRI.ArcGIS.ADF.CATIDs|System.Xml");
            project.SetupGet(p => p.Globals).Returns(globals.Object);

            // Of the three cached namespaces, only the one from the referenced ESRI.ArcGIS.System
            // is returned.
            Assert.Equal(new[] { "ESRI.ArcGIS.esriSystem" }, AddReferences.GetESRICacheNamespaces(project.Object).ToArray());
        }

        [Fact]
        public void UsingDirectivesGoOnTopOnceEachCommentedOnesDoNotCount()
        {
            // The commented-out using must not count as present; the real esriSystem using must.
            FakeText text = new FakeText("// Copyright header\nusing ESRI.ArcGIS.esriSystem;\n// using ESRI.ArcGIS.Carto;\nclass A {}\n");
            ProjectItem file = Dte.CodeFile(text, null).Object;

            // The call runs on a worker task, so a duplicate check that never ends fails the test
            // after 20 seconds instead of hanging it.
            Task add = Task.Run(() => CodePump.AddUsingStatements(new[] { "ESRI.ArcGIS.esriSystem", "ESRI.ArcGIS.Carto", "ESRI.ArcGIS.Carto" }, file, true));

            Assert.True(add.Wait(TimeSpan.FromSeconds(20)), "the duplicate check did not end");
            // Carto is written once, at the very top before the header and followed by
            // Environment.NewLine. esriSystem is skipped because it is already there.
            Assert.Equal("using ESRI.ArcGIS.Carto;" + Environment.NewLine + "// Copyright header\nusing ESRI.ArcGIS.esriSystem;\n// using ESRI.ArcGIS.Carto;\nclass A {}\n", text.ToString());
        }

        [Fact]
        public void WithoutTheDuplicateCheckEveryUsingIsWritten()
        {
            FakeText text = new FakeText("using ESRI.ArcGIS.esriSystem;\n");

            CodePump.AddUsingStatements(new[] { "ESRI.ArcGIS.esriSystem" }, Dte.CodeFile(text, null).Object, false);

            // Without the check, the existing using is written again on top.
            Assert.Equal("using ESRI.ArcGIS.esriSystem;" + Environment.NewLine + "using ESRI.ArcGIS.esriSystem;\n", text.ToString());
        }

        [Fact]
        public void TheCodeModelAddsOnlyMissingImports()
        {
            Mock<FileCodeModel2> model = new Mock<FileCodeModel2>();
            Mock<CodeElements> elements = new Mock<CodeElements>();
            Mock<CodeElement> existing = new Mock<CodeElement>();
            existing.SetupGet(e => e.Kind).Returns(vsCMElement.vsCMElementImportStmt);
            // Item finds esriSystem as an import statement, so it counts as present.
            elements.Setup(e => e.Item("ESRI.ArcGIS.esriSystem")).Returns(existing.Object);
            // Item throws ArgumentException for ADF.CATIDs, which the code under test must treat
            // as missing.
            elements.Setup(e => e.Item("ESRI.ArcGIS.ADF.CATIDs")).Throws(new ArgumentException());
            model.SetupGet(m => m.CodeElements).Returns(elements.Object);

            CodePump.AddUsingStatements(new[] { "ESRI.ArcGIS.esriSystem", "ESRI.ArcGIS.ADF.CATIDs" }, Dte.CodeFile(new FakeText(""), model.Object).Object, true);

            // Only the missing namespace is added, with an empty alias.
            model.Verify(m => m.AddImport("ESRI.ArcGIS.ADF.CATIDs", It.IsAny<object>(), ""), Times.Once());
            model.Verify(m => m.AddImport("ESRI.ArcGIS.esriSystem", It.IsAny<object>(), It.IsAny<string>()), Times.Never());
        }
    }
}
