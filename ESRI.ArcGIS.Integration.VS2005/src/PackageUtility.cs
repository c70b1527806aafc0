using System;
using System.Configuration;
using System.IO;

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>
	/// The package's own folders and settings. The package's data lives beside its assembly: XML
	/// data and license templates in "XML", the toolbox lists in "Common", and the settings in the
	/// assembly's .config file.
	/// </summary>
	public static class PackageUtility
	{
		public const string PackageName = "ArcGIS Integration";

		/// <summary>Characters that may not stand in a namespace name.</summary>
		public static readonly char[] InvalidNameChars = " -+=!@#$%^&*()[]{};:'\",<>/?\\|~`".ToCharArray();

		/// <summary>The package's own folder, without a trailing separator.</summary>
		public static string IntegrationBin
		{
			get { return Path.GetDirectoryName(typeof(PackageUtility).Assembly.Location); }
		}

		public static string SDKPackageXMLDir
		{
			get { return Path.Combine(IntegrationBin, "XML"); }
		}

		public static string IntegrationCommon
		{
			get { return Path.Combine(IntegrationBin, "Common"); }
		}

		/// <summary>".cs" for C# projects, ".vb" for Visual Basic projects (desktop or smart device), "" otherwise.</summary>
		public static string CodeFileExtension(string projectKind)
		{
			switch ((projectKind ?? "").ToUpperInvariant())
			{
				case VSLangProj.PrjKind.prjKindCSharpProject:
				case "{20D4826A-C6FA-45DB-90F4-C717570B9F32}":
					return ".cs";
				case VSLangProj.PrjKind.prjKindVBProject:
				case "{CB4CE8C6-1BDB-4DC7-A4D3-65A1999772F8}":
					return ".vb";
				default:
					return "";
			}
		}

		/// <summary>A value of the package's appSettings, or null when it has none.</summary>
		public static string ConfigurationProperty(string name)
		{
			Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(PackageUtility).Assembly.Location);
			KeyValueConfigurationElement setting = config.AppSettings.Settings[name];
			return setting == null ? null : setting.Value;
		}

		/// <summary>True when a file can be created in the folder.</summary>
		public static bool FolderWritePermission(string dir)
		{
			try
			{
				string probe = Path.Combine(dir, Path.GetRandomFileName());
				using (File.Create(probe, 1, FileOptions.DeleteOnClose))
				{
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>True when the file can be opened for writing.</summary>
		public static bool FileWritePermission(string path)
		{
			try
			{
				using (new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
				{
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
