/*
 * Tests the integration package's toolbox setup, install paths, form resources and command table
 * without a running IDE. The NoShell fixture makes Package.GetGlobalService answer null for the
 * whole class. The toolbox tests model the shell as two dictionaries: tab name to items, and tab
 * name to id. Moq mocks of IToolboxService and IVsToolbox/IVsToolbox3 wrap them, so
 * ToolboxItemHelper's calls change the dictionaries and the asserts read them back directly. Each
 * toolbox test runs InitiateToolbox first, then edits the dictionaries and runs UpgradeToolbox
 * over the same mocks, so the upgrade sees the state the install left.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Integration.VS2005;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Moq;
using Xunit;

namespace Tests
{
    /// <summary>The package's own rules that run without the IDE's services, and its toolbox items.</summary>
    public class PackageTests : IClassFixture<NoShell>
    {
        /// <summary>
        /// Matches the shape of GetIDOfTab and GetTabOfID, so Moq can return a delegate that fills
        /// the out parameter; a Func cannot carry an out argument.
        /// </summary>
        private delegate int TabQuery(string name, out string result);

        /// <summary>The shell's toolbox services over tabs (name to items) and their ids.</summary>
        private static IToolboxService ToolboxService(Dictionary<string, List<ToolboxItem>> tabs, Dictionary<string, string> ids, out IVsToolbox toolbox)
        {
            Mock<IToolboxService> service = new Mock<IToolboxService>();
            // The lambda is evaluated on each read, so CategoryNames lists the tabs present at
            // that moment rather than those present at setup.
            service.SetupGet(s => s.CategoryNames).Returns(() => new CategoryNameCollection(tabs.Keys.ToArray()));
            // Asking for a tab that is not in the dictionary throws KeyNotFoundException from the
            // indexer.
            service.Setup(s => s.GetToolboxItems(It.IsAny<string>())).Returns((string tab) => new ToolboxItemCollection(tabs[tab].ToArray()));
            service.Setup(s => s.AddToolboxItem(It.IsAny<ToolboxItem>(), It.IsAny<string>())).Callback((ToolboxItem item, string tab) =>
            {
                // A missing tab is created on first add, so adding to a new tab name needs no
                // separate call to create the tab.
                if (!tabs.ContainsKey(tab))
                    tabs[tab] = new List<ToolboxItem>();
                tabs[tab].Add(item);
            });
            // Removing from an absent tab throws, while List.Remove makes removing an item that is
            // not in the list a no-op.
            service.Setup(s => s.RemoveToolboxItem(It.IsAny<ToolboxItem>(), It.IsAny<string>())).Callback((ToolboxItem item, string tab) => tabs[tab].Remove(item));
            Mock<IVsToolbox> vsToolbox = new Mock<IVsToolbox>();
            // As<IVsToolbox3> makes the same mock object implement IVsToolbox3, so a cast of the
            // IVsToolbox to IVsToolbox3 reaches these setups.
            Mock<IVsToolbox3> toolbox3 = vsToolbox.As<IVsToolbox3>();
            // Only a placeholder for Moq's out-argument matching; the TabQuery delegates set the
            // real values.
            string unused;
            toolbox3.Setup(t => t.GetIDOfTab(It.IsAny<string>(), out unused)).Returns(new TabQuery((string tab, out string id) =>
                ids.TryGetValue(tab, out id) ? VSConstants.S_OK : VSConstants.E_FAIL));
            toolbox3.Setup(t => t.GetTabOfID(It.IsAny<string>(), out unused)).Returns(new TabQuery((string id, out string tab) =>
            {
                // Reverse lookup by value: if two tabs share an id, the first in enumeration order
                // wins, and no match gives E_FAIL.
                tab = ids.Where(p => p.Value == id).Select(p => p.Key).FirstOrDefault();
                return tab != null ? VSConstants.S_OK : VSConstants.E_FAIL;
            }));
            toolbox3.Setup(t => t.SetIDOfTab(It.IsAny<string>(), It.IsAny<string>())).Returns((string tab, string id) =>
            {
                // Overwrites any earlier id for the tab.
                ids[tab] = id;
                return VSConstants.S_OK;
            });
            toolbox = vsToolbox.Object;
            return service.Object;
        }

        /// <summary>
        /// Installs into an empty toolbox, then puts a user control on the tab and upgrades.
        /// </summary>
        [Fact]
        public void TheToolboxGetsTheInstallsControlsAndAnUpgradeReplacesOnlyThePackagesOwn()
        {
            Dictionary<string, List<ToolboxItem>> tabs = new Dictionary<string, List<ToolboxItem>>();
            Dictionary<string, string> ids = new Dictionary<string, string>();
            IToolboxService service = ToolboxService(tabs, ids, out IVsToolbox toolbox);

            // Each call gets a fresh helper, disposed right after, so the install and the upgrade
            // share only the dictionaries behind the mocks.
            using (ToolboxItemHelper helper = new ToolboxItemHelper())
                helper.InitiateToolbox(PackageUtility.IntegrationCommon, service, toolbox);

            Assert.Equal(new[] { "ArcGIS Controls" }, tabs.Keys.ToArray());
            Assert.Equal(new[] { "MapControl", "ToolbarControl" }, tabs["ArcGIS Controls"].Select(i => i.DisplayName).ToArray());
            Assert.Equal("ESRI.ArcGIS.Controls.AxMapControl", tabs["ArcGIS Controls"][0].TypeName);
            // The tab id is a fixed GUID prefix, a hyphen and the tab name; the second test uses
            // this form to mark tabs as the package's.
            Assert.Equal("{6311609C-1CF3-4ef6-A53B-19E531717E7C}-ArcGIS Controls", ids["ArcGIS Controls"]);

            // A control the user put on the tab stays; the package's own items are replaced.
            ToolboxItem own = new ToolboxItem(typeof(System.Windows.Forms.Button));
            // Copied before the upgrade, so the final check can show that none of these instances
            // is still on the tab.
            ToolboxItem[] old = tabs["ArcGIS Controls"].ToArray();
            tabs["ArcGIS Controls"].Add(own);
            using (ToolboxItemHelper helper = new ToolboxItemHelper())
                helper.UpgradeToolbox(PackageUtility.IntegrationCommon, service, toolbox);

            List<ToolboxItem> upgraded = tabs["ArcGIS Controls"];
            // The order traces the upgrade: [MapControl, ToolbarControl, Button] loses the
            // package's two items to give [Button], and the new ones are appended after it.
            Assert.Equal(new[] { "Button", "MapControl", "ToolbarControl" }, upgraded.Select(i => i.DisplayName).ToArray());
            Assert.Same(own, upgraded[0]);
            Assert.Empty(old.Intersect(upgraded));
        }

        [Fact]
        public void TheUsersTabsKeepTheirItemsAndTheTabsNoManifestNamesGo()
        {
            Dictionary<string, List<ToolboxItem>> tabs = new Dictionary<string, List<ToolboxItem>>();
            Dictionary<string, string> ids = new Dictionary<string, string>();
            IToolboxService service = ToolboxService(tabs, ids, out IVsToolbox toolbox);
            // RemoveTab is only set up in this test; it drops the whole tab entry, so the check on
            // Old can see the tab gone.
            Mock.Get(toolbox).Setup(t => t.RemoveTab(It.IsAny<string>())).Callback((string tab) => tabs.Remove(tab));
            // The user's own tab has the name of the package's.
            ToolboxItem button = new ToolboxItem(typeof(System.Windows.Forms.Button));
            tabs["ArcGIS Controls"] = new List<ToolboxItem> { button };
            // An id without the package's prefix marks this tab as the user's.
            ids["ArcGIS Controls"] = "user";

            using (ToolboxItemHelper helper = new ToolboxItemHelper())
                helper.InitiateToolbox(PackageUtility.IntegrationCommon, service, toolbox);

            Assert.Equal(new[] { button }, tabs["ArcGIS Controls"]);
            Assert.Equal("user", ids["ArcGIS Controls"]);
            // Because of the name clash, the package's items go to the name with " (1)" appended,
            // and the user's tab and id stay as they were.
            Assert.Equal(new[] { "MapControl", "ToolbarControl" }, tabs["ArcGIS Controls (1)"].Select(i => i.DisplayName).ToArray());
            Assert.Equal("{6311609C-1CF3-4ef6-A53B-19E531717E7C}-ArcGIS Controls", ids["ArcGIS Controls (1)"]);

            // Tabs of the package that no manifest names: one of its items alone goes, one with a user's item keeps that item.
            ToolboxItem own = tabs["ArcGIS Controls (1)"][0];
            // Old holds only a package item, so the upgrade removes the whole tab.
            tabs["Old"] = new List<ToolboxItem> { own };
            ids["Old"] = "{6311609C-1CF3-4ef6-A53B-19E531717E7C}-Old";
            // Mixed also holds the user's button, so only the package item leaves and the tab
            // stays.
            tabs["Mixed"] = new List<ToolboxItem> { own, button };
            ids["Mixed"] = "{6311609C-1CF3-4ef6-A53B-19E531717E7C}-Mixed";
            using (ToolboxItemHelper helper = new ToolboxItemHelper())
                helper.UpgradeToolbox(PackageUtility.IntegrationCommon, service, toolbox);

            Assert.False(tabs.ContainsKey("Old"));
            Assert.Equal(new[] { button }, tabs["Mixed"]);
            Assert.Equal(new[] { button }, tabs["ArcGIS Controls"]);
        }

        /// <summary>
        /// Every path here derives from the ArcGISInstall setting, which points under the
        /// repository's stubs/install folder.
        /// </summary>
        [Fact]
        public void InstallFoldersComeFromTheConfiguredRoot()
        {
            string install = Path.Combine(Toolboxes.RepoRoot, "stubs", "install");

            Assert.Equal(install, InstallConfiguration.ArcGISInstall);
            Assert.Equal(Path.Combine(install, "Bin"), InstallConfiguration.ArcGISInstallBin);
            Assert.Equal(Path.Combine(install, "DotNet"), InstallConfiguration.ArcGISInstallDotNet(ArcGISProduct.Unknown));
            Assert.Equal(Path.Combine(install, "DotNet"), InstallConfiguration.ArcGISInstallDotNet(ArcGISProduct.Engine));
            // The stand-in install has the Desktop and Engine kits only.
            Assert.Equal("", InstallConfiguration.ArcGISInstallDotNet(ArcGISProduct.Server));
            // Unknown resolves to the DotNet folder above and reports installed; Server resolves
            // to an empty string and reports not installed.
            Assert.True(InstallConfiguration.ArcGISSDKInstalled(ArcGISProduct.Unknown));
            Assert.False(InstallConfiguration.ArcGISSDKInstalled(ArcGISProduct.Server));
            Assert.Equal(new Version(9, 3, 0, 0), InstallConfiguration.ArcGISBuildNumber);
            // The XML folder is under the package's own bin folder, not the install, and must hold
            // licenseinfo.xml.
            Assert.Equal(Path.Combine(PackageUtility.IntegrationBin, "XML"), PackageUtility.SDKPackageXMLDir);
            Assert.True(File.Exists(Path.Combine(PackageUtility.SDKPackageXMLDir, "licenseinfo.xml")));
        }

        /// <summary>
        /// Passes only if no constructor throws; each using disposes its form.
        /// </summary>
        [Fact]
        public void TheFormsFindTheirImagesAndImageLists()
        {
            // Each form reads its .resx (images, icons, image lists) while it is built.
            using (new ReferencePicker())
            using (new AddClassWizard())
            using (new AddLicense())
            {
            }
        }

        /// <summary>
        /// Keeps the .vsct in step with the code: both GUIDs must match, and each public field of
        /// PkgCmdIDList needs a matching IDSymbol value and a Button.
        /// </summary>
        [Fact]
        public void TheCommandTableNamesThePackagesCommands()
        {
            System.Xml.XmlDocument vsct = new System.Xml.XmlDocument();
            vsct.Load(Path.Combine(Toolboxes.RepoRoot, "ESRI.ArcGIS.Integration.VS2005", "ArcGISIntegration.vsct"));
            System.Xml.XmlNamespaceManager ns = new System.Xml.XmlNamespaceManager(vsct.NameTable);
            ns.AddNamespace("v", "http://schemas.microsoft.com/VisualStudio/2005-10-18/CommandTable");
            // SelectSingleNode returns null for an absent symbol, so .Value then throws and the
            // test fails on any missing name.
            Func<string, string> symbol = xpath => vsct.SelectSingleNode(xpath, ns).Value;

            Assert.Equal(typeof(ArcGISIntegration).GUID, new Guid(symbol("//v:GuidSymbol[@name='guidArcGISIntegrationPkg']/@value")));
            Assert.Equal(GuidList.guidArcGISIntegrationCmdSet, new Guid(symbol("//v:GuidSymbol[@name='guidArcGISIntegrationCmdSet']/@value")));
            // GetFields with no flags returns public fields, and the uint cast below requires each
            // of them to be a uint.
            foreach (System.Reflection.FieldInfo id in typeof(PkgCmdIDList).GetFields())
            {
                // The symbol values are hex text, parsed in base 16: "0x0100" reads as 256.
                Assert.Equal((uint)id.GetValue(null), Convert.ToUInt32(symbol("//v:IDSymbol[@name='" + id.Name + "']/@value"), 16));
                Assert.NotNull(vsct.SelectSingleNode("//v:Button[@id='" + id.Name + "']", ns));
            }
        }
    }
}
