using System;
using System.IO;
using System.Reflection;

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>
	/// Where ArcGIS is installed. Everything is derived from the install root, the package setting
	/// "ArcGISInstall" (a path relative to the package's folder, or a full path): its .NET
	/// assemblies are in DotNet, its executables in Bin, and the kit of each installed product is
	/// the folder DeveloperKit\&lt;product&gt;.
	/// </summary>
	public static class InstallConfiguration
	{
		/// <summary>The install root, or "" when ArcGIS is not installed.</summary>
		public static string ArcGISInstall
		{
			get
			{
				try
				{
					string root = PackageUtility.ConfigurationProperty("ArcGISInstall");
					if (string.IsNullOrEmpty(root))
						return "";
					root = Path.GetFullPath(Path.Combine(PackageUtility.IntegrationBin, root));
					return Directory.Exists(root) ? root : "";
				}
				catch (Exception)
				{
					return "";
				}
			}
		}

		public static string ArcGISInstallBin
		{
			get { return Path.Combine(ArcGISInstall, "Bin"); }
		}

		/// <summary>
		/// The folder of the ESRI.ArcGIS.*.dll assemblies; "" for a product that is not installed.
		/// It never throws, since static initializers call it.
		/// </summary>
		public static string ArcGISInstallDotNet(ArcGISProduct product)
		{
			string install = ArcGISInstall;
			if (install.Length == 0 || (product != ArcGISProduct.Unknown && !KitInstalled(install, product)))
				return "";
			return Path.Combine(install, "DotNet");
		}

		/// <summary>True when the product's kit is installed; for Unknown, when any product's is.</summary>
		public static bool ArcGISSDKInstalled(ArcGISProduct product)
		{
			string install = ArcGISInstall;
			if (install.Length == 0)
				return false;
			if (product != ArcGISProduct.Unknown)
				return KitInstalled(install, product);
			foreach (ArcGISProduct item in Enum.GetValues(typeof(ArcGISProduct)))
				if (item != ArcGISProduct.Unknown && KitInstalled(install, item))
					return true;
			return false;
		}

		/// <summary>True when the install root holds the product's kit; the setting is read once by the caller.</summary>
		private static bool KitInstalled(string install, ArcGISProduct product)
		{
			return Directory.Exists(Path.Combine(Path.Combine(install, "DeveloperKit"), product.ToString()));
		}

		/// <summary>The version of the installed ESRI.ArcGIS assemblies (of ESRI.ArcGIS.System), or null.</summary>
		public static Version ArcGISBuildNumber
		{
			get
			{
				string dotNet = ArcGISInstallDotNet(ArcGISProduct.Unknown);
				string system = Path.Combine(dotNet, "ESRI.ArcGIS.System.dll");
				return dotNet.Length > 0 && File.Exists(system) ? AssemblyName.GetAssemblyName(system).Version : null;
			}
		}

		/// <summary>The developer web site, from the package setting "EDNWebSite".</summary>
		public static string EDNWebSite
		{
			get { return PackageUtility.ConfigurationProperty("EDNWebSite"); }
		}
	}
}
