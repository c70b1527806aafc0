/*
 * Checks how WebConfigManager.UpdateIdentity writes the identity element of a site's web.config.
 * Each test makes a fresh temporary folder and builds a manager over a project whose FullPath is
 * that folder. It then calls UpdateIdentity with a user, password, domain and encrypt flag, and
 * reads the file back. The result is expected to be true when the file was written and false when
 * the existing config cannot be parsed.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml;
using ESRI.ArcGIS.Integration.VS2005;
using Xunit;

namespace Tests
{
    /// <summary>The web site identity that command 0x108 writes into web.config.</summary>
    public class WebConfigManagerTests
    {
        /// <summary>
        /// The folder goes in FullPath with a trailing separator, e.g. /tmp/gp1a2b3c4d/.
        /// </summary>
        private static WebConfigManager ForSite(string siteDir)
        {
            return new WebConfigManager(Dte.Project("{E24C65DC-7377-472b-9ABA-BC803B73C61A}",
                new Dictionary<string, object> { { "FullPath", siteDir + Path.DirectorySeparatorChar } }, null).Object);
        }

        /// <summary>
        /// The XPath has no namespace prefix, so it only finds identity in a config without a
        /// default namespace; otherwise it returns null.
        /// </summary>
        private static XmlElement Identity(string siteDir)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(siteDir, "web.config"));
            return (XmlElement)doc.SelectSingleNode("configuration/system.web/identity");
        }

        [Fact]
        public void ASiteWithoutWebConfigGetsOneThatImpersonates()
        {
            string site = Toolboxes.NewDir();

            // With no web.config present, success means a new file was created. An empty domain
            // leaves userName as the bare name.
            Assert.True(ForSite(site).UpdateIdentity("gisuser", "secret", "", false));

            XmlElement identity = Identity(site);
            Assert.Equal("true", identity.GetAttribute("impersonate"));
            Assert.Equal("gisuser", identity.GetAttribute("userName"));
            Assert.Equal("secret", identity.GetAttribute("password"));
        }

        [Fact]
        public void AnOldIdentityIsReplacedInTheConfigsNamespaceAndOtherSettingsKept()
        {
            // Visual Studio 2005 writes web.config in this default namespace.
            const string Vs2005 = "http://schemas.microsoft.com/.NetConfiguration/v2.0";
            string site = Toolboxes.NewDir();
            File.WriteAllText(Path.Combine(site, "web.config"),
                "<?xml version=\"1.0\"?><configuration xmlns=\"" + Vs2005 + "\"><appSettings><add key=\"map\" value=\"world\"/></appSettings>" +
                "<system.web><compilation debug=\"true\"/><identity impersonate=\"false\" userName=\"old\" password=\"old\"/></system.web></configuration>");

            // The domain is joined with a backslash, so userName becomes CORP\gisuser.
            Assert.True(ForSite(site).UpdateIdentity("gisuser", "secret", "CORP", false));

            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(site, "web.config"));
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("c", Vs2005);
            // local-name() ignores namespaces, so this counts identity elements in any namespace,
            // including one added outside the config's own namespace.
            XmlNodeList identities = doc.SelectNodes("//*[local-name()='identity']");
            Assert.Equal(1, identities.Count);
            XmlElement identity = (XmlElement)doc.SelectSingleNode("c:configuration/c:system.web/c:identity", ns);
            // The same reference shows that the single identity sits at the expected path in the
            // config's namespace.
            Assert.Same(identities[0], identity);
            Assert.Equal(@"CORP\gisuser", identity.GetAttribute("userName"));
            Assert.Equal("true", identity.GetAttribute("impersonate"));
            // Unrelated settings, appSettings and compilation, must come through unchanged.
            Assert.Equal("world", doc.SelectSingleNode("c:configuration/c:appSettings/c:add[@key='map']/@value", ns).Value);
            Assert.Equal("true", doc.SelectSingleNode("c:configuration/c:system.web/c:compilation/@debug", ns).Value);
        }

        [Fact]
        public void AnEncryptedIdentityIsNoPlainText()
        {
            string site = Toolboxes.NewDir();

            // With encryption on, neither the user name nor the password may appear in the file.
            Assert.True(ForSite(site).UpdateIdentity("gisuser", "secret", "CORP", true));

            string text = File.ReadAllText(Path.Combine(site, "web.config"));
            Assert.DoesNotContain("secret", text);
            Assert.DoesNotContain("gisuser", text);
            Assert.Equal(ProtectedConfiguration.DefaultProvider, Identity(site).GetAttribute("configProtectionProvider"));
            // A protected section holds an EncryptedData element as its first child, in place of
            // the plain attributes.
            Assert.Equal("EncryptedData", Identity(site).FirstChild.LocalName);
            // Mono's providers cannot decrypt what they encrypt, so it is not read back here.
        }

        [Fact]
        public void AConfigThatCannotBeReadIsReported()
        {
            string site = Toolboxes.NewDir();
            // Unclosed elements make the file unparseable, and UpdateIdentity must then return
            // false instead of throwing.
            File.WriteAllText(Path.Combine(site, "web.config"), "<configuration><system.web>");

            Assert.False(ForSite(site).UpdateIdentity("gisuser", "secret", "", false));
        }
    }
}
