using System;
using System.IO;
using ESRI.ArcGIS.Integration.VS2005;
using Xunit;

namespace Tests
{
    /// <summary>The package's own rules that run without the IDE's services.</summary>
    public class PackageTests
    {
        [Theory]
        [InlineData("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", ".cs")]
        [InlineData("{20d4826a-c6fa-45db-90f4-c717570b9f32}", ".cs")]
        [InlineData("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", ".vb")]
        [InlineData("{E24C65DC-7377-472b-9ABA-BC803B73C61A}", "")]
        public void CodeFileExtensionFollowsTheProjectKind(string kind, string extension)
        {
            Assert.Equal(extension, PackageUtility.CodeFileExtension(kind));
        }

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
            Assert.True(InstallConfiguration.ArcGISSDKInstalled(ArcGISProduct.Unknown));
            Assert.False(InstallConfiguration.ArcGISSDKInstalled(ArcGISProduct.Server));
            Assert.Equal(new Version(9, 3, 0, 0), InstallConfiguration.ArcGISBuildNumber);
            Assert.Equal(Path.Combine(PackageUtility.IntegrationBin, "XML"), PackageUtility.SDKPackageXMLDir);
            Assert.True(File.Exists(Path.Combine(PackageUtility.SDKPackageXMLDir, "licenseinfo.xml")));
        }

        [Fact]
        public void WritePermissionsAreTried()
        {
            string dir = Toolboxes.NewDir();
            string file = Path.Combine(dir, "a.txt");
            File.WriteAllText(file, "");

            Assert.True(PackageUtility.FolderWritePermission(dir));
            Assert.True(PackageUtility.FileWritePermission(file));
            Assert.False(PackageUtility.FolderWritePermission(Path.Combine(dir, "missing")));
            Assert.False(PackageUtility.FileWritePermission(Path.Combine(dir, "missing.txt")));
        }
    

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

        [Fact]
        public void TheCommandTableNamesThePackagesCommands()
        {
            System.Xml.XmlDocument vsct = new System.Xml.XmlDocument();
            vsct.Load(Path.Combine(Toolboxes.RepoRoot, "001_ESRIArcGISIntegrationVS2005", "ArcGISIntegration.vsct"));
            System.Xml.XmlNamespaceManager ns = new System.Xml.XmlNamespaceManager(vsct.NameTable);
            ns.AddNamespace("v", "http://schemas.microsoft.com/VisualStudio/2005-10-18/CommandTable");
            Func<string, string> symbol = xpath => vsct.SelectSingleNode(xpath, ns).Value;

            Assert.Equal(typeof(ArcGISIntegration).GUID, new Guid(symbol("//v:GuidSymbol[@name='guidArcGISIntegrationPkg']/@value")));
            Assert.Equal(GuidList.guidArcGISIntegrationCmdSet, new Guid(symbol("//v:GuidSymbol[@name='guidArcGISIntegrationCmdSet']/@value")));
            foreach (System.Reflection.FieldInfo id in typeof(PkgCmdIDList).GetFields())
            {
                Assert.Equal((uint)id.GetValue(null), Convert.ToUInt32(symbol("//v:IDSymbol[@name='" + id.Name + "']/@value"), 16));
                Assert.NotNull(vsct.SelectSingleNode("//v:Button[@id='" + id.Name + "']", ns));
            }
        }
    }
}
