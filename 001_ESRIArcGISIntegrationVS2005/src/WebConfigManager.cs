using System;
using System.Configuration;
using System.IO;
using System.Web.Configuration;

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
		/// system's default provider when encrypt is set. A site without web.config gets a plain
		/// one first. False when it cannot be written.
		/// </summary>
		public bool UpdateIdentity(string user, string password, string domain, bool encrypt)
		{
			try
			{
				if (!File.Exists(m_configFile))
					File.WriteAllText(m_configFile, PlainWebConfig);

				ExeConfigurationFileMap map = new ExeConfigurationFileMap();
				map.ExeConfigFilename = m_configFile;
				Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
				IdentitySection identity = (IdentitySection)config.GetSection("system.web/identity");
				if (identity.SectionInformation.IsProtected)
					identity.SectionInformation.UnprotectSection();
				identity.Impersonate = true;
				identity.UserName = string.IsNullOrEmpty(domain) ? user : domain + "\\" + user;
				identity.Password = password;
				if (encrypt)
					identity.SectionInformation.ProtectSection(null);
				identity.SectionInformation.ForceSave = true;
				config.Save(ConfigurationSaveMode.Modified);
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
