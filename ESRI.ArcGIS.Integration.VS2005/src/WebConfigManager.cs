using System;
using System.Configuration;
using System.IO;
using System.Xml;

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>The web.config of a web site project.</summary>
	internal class WebConfigManager
	{
		private const string PlainWebConfig = "<?xml version=\"1.0\"?>\r\n<configuration>\r\n  <system.web>\r\n  </system.web>\r\n</configuration>\r\n";
		private readonly string m_configFile;

		public WebConfigManager(EnvDTE.Project website)
		{
			string siteDir = website.Properties.Item("FullPath").Value.ToString();
			m_configFile = Path.Combine(siteDir, "web.config");
		}

		/// <summary>
		/// Makes the site impersonate the user (domain\user when a domain is given): writes
		/// system.web/identity, replacing any identity there, protected with the configuration
		/// system's default protected configuration provider when encrypt is set. A site without
		/// web.config gets a plain one first. False when it cannot be written.
		/// </summary>
		public bool UpdateIdentity(string user, string password, string domain, bool encrypt)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.PreserveWhitespace = true;
				if (File.Exists(m_configFile))
					doc.Load(m_configFile);
				else
					doc.LoadXml(PlainWebConfig);

				// Visual Studio 2005 writes web.config in a default namespace: the elements keep it.
				string ns = doc.DocumentElement.NamespaceURI;
				XmlElement systemWeb = doc.DocumentElement["system.web", ns];
				if (systemWeb == null)
					systemWeb = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("system.web", ns));
				foreach (XmlNode old in systemWeb.SelectNodes("*[local-name()='identity']"))
					systemWeb.RemoveChild(old);

				XmlElement identity = doc.CreateElement("identity", ns);
				identity.SetAttribute("impersonate", "true");
				identity.SetAttribute("userName", string.IsNullOrEmpty(domain) ? user : domain + "\\" + user);
				identity.SetAttribute("password", password);
				if (encrypt)
				{
					ProtectedConfigurationProvider provider = ProtectedConfiguration.Providers[ProtectedConfiguration.DefaultProvider];
					XmlNode encrypted = provider.Encrypt(identity);
					identity = doc.CreateElement("identity", ns);
					identity.SetAttribute("configProtectionProvider", provider.Name);
					identity.AppendChild(doc.ImportNode(encrypted, true));
				}
				systemWeb.AppendChild(identity);
				doc.Save(m_configFile);
				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.Message);
				return false;
			}
		}
	}
}
