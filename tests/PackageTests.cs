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
    }
}
