using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EnvDTE;

namespace ESRI.ArcGIS.Integration.VS2005.DeployLinkedFile
{
	/// <summary>
	/// Native DLLs of the install that a project links (to copy them to its output) break when the
	/// install moves; they are pointed again at the same file name in the current install.
	/// </summary>
	public static class LinkFileUtility
	{
		private const string CopyToOutputDirectory = "CopyToOutputDirectory";

		/// <summary>Aggregate project type GUIDs of the smart device flavours (C# and VB).</summary>
		private static readonly string[] DeviceFlavours = { "{4D628B5B-2FBC-4AA6-8C16-197242AEB884}", "{68B1623D-7FB9-47D8-8664-7ECEA3297D4F}" };

		/// <summary>Smart device project kinds (C# and VB).</summary>
		private static readonly string[] DeviceKinds = { "{20D4826A-C6FA-45DB-90F4-C717570B9F32}", "{CB4CE8C6-1BDB-4DC7-A4D3-65A1999772F8}" };

		/// <summary>
		/// Re-points every linked .dll item whose file no longer exists at the file of that name in
		/// the install's Bin or DotNet folder, keeping its copy-to-output setting. Items with no
		/// such file stay as they are and are reported when reportError is set.
		/// </summary>
		public static void RepairBrokenDllLinks(Project project, bool reportError)
		{
			List<string> unrepaired = new List<string>();
			foreach (ProjectItem item in BrokenDllLinks(project.ProjectItems))
			{
				string fileName = Path.GetFileName(item.get_FileNames(1));
				string target = FindInInstall(fileName);
				if (target == null)
				{
					unrepaired.Add(fileName);
					continue;
				}
				uint copyState = Convert.ToUInt32(item.Properties.Item(CopyToOutputDirectory).Value);
				ProjectItems parent = item.Collection;
				item.Remove();
				ProjectItem newItem = parent.AddFromFile(target);
				if (copyState != 0)
					DTEProperties.SetCopyToOutputState(newItem, copyState == 1);
			}
			if (reportError && unrepaired.Count > 0)
				System.Windows.Forms.MessageBox.Show("These linked files are not in the ArcGIS install:" + Environment.NewLine +
					string.Join(Environment.NewLine, unrepaired.ToArray()), PackageUtility.PackageName,
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
		}

		private static List<ProjectItem> BrokenDllLinks(ProjectItems items)
		{
			List<ProjectItem> broken = new List<ProjectItem>();
			if (items == null)
				return broken;
			foreach (ProjectItem item in items)
			{
				if (item.Kind == Constants.vsProjectItemKindPhysicalFile && item.FileCount > 0)
				{
					string path = item.get_FileNames(1);
					if (path.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) && IsLink(item) && !File.Exists(path))
						broken.Add(item);
				}
				broken.AddRange(BrokenDllLinks(item.ProjectItems));
			}
			return broken;
		}

		private static bool IsLink(ProjectItem item)
		{
			try
			{
				return Convert.ToBoolean(item.Properties.Item("IsLink").Value);
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		private static string FindInInstall(string fileName)
		{
			if (InstallConfiguration.ArcGISInstall.Length == 0)
				return null;
			foreach (string dir in new string[] { InstallConfiguration.ArcGISInstallBin, InstallConfiguration.ArcGISInstallDotNet(ArcGISProduct.Unknown) })
			{
				string path = Path.Combine(dir, fileName);
				if (File.Exists(path))
					return path;
			}
			return null;
		}

		/// <summary>
		/// True for smart device projects: a device project kind, or a device flavour among the
		/// project type GUIDs of its project file.
		/// </summary>
		public static bool IsDeviceProject(Project project)
		{
			if (Array.IndexOf(DeviceKinds, (project.Kind ?? "").ToUpperInvariant()) > -1)
				return true;
			string projectFile = project.FullName;
			if (string.IsNullOrEmpty(projectFile) || !File.Exists(projectFile))
				return false;
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(projectFile);
				foreach (XmlNode node in doc.GetElementsByTagName("ProjectTypeGuids"))
					foreach (string guid in node.InnerText.Split(';'))
						if (Array.IndexOf(DeviceFlavours, guid.Trim().ToUpperInvariant()) > -1)
							return true;
			}
			catch (XmlException)
			{
			}
			return false;
		}
	}
}
