/*
 * Static helpers for naming and toolbox inspection: deriving and checking assembly and namespace
 * names, locating the ArcGIS runtime, and reading a toolbox's alias and tool names through a
 * Geoprocessor. Each public alias or tool-list method has a local and a server-context overload
 * that build a Geoprocessor and share one private implementation. GetToolListInner relies on
 * GetToolboxAliasInner to choose how tools are filtered.
 */
using System;
using System.IO;
using System.Collections.Specialized;

using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;


namespace GPAssemblyBuilderLib
{
	/// <summary>
	/// Summary description for GPUtils.
	/// </summary>
	public class GPUtils
	{
		public static string GetInstallDirectory()
		{
			#region ~Runtime Manager~
			return ESRI.ArcGIS.RuntimeManager.ActiveRuntime.Path;
			#endregion
		}

		public static string DefaultAssemblyName(string toolbox)
		{
			// Assembly and namespace defaults are the same sanitized string.
			return DefaultNamespaceName(toolbox);
		}

		public static string DefaultNamespaceName(string toolbox)
		{
			System.IO.FileInfo info = new System.IO.FileInfo(toolbox);
			string s = info.Name.Replace(".tbx", "").Replace(" ", "");
			// Example: "3D Tools.tbx" becomes "3DTools" and then "_3DTools"; the name must not be
			// empty, since s[0] is read.
			if (Char.IsDigit(s, 0) || s[0] == '.')
				s = "_" + s;
			for(int index=0; index<s.Length; index++)
			{
				char ch = s[index];
				if (! (Char.IsLetterOrDigit(ch) || ch == '.' || ch == '_') )
				{
					//If this a problem character, convert it to an underscore
					s = s.Replace(ch,'_');
				}
			}
			// Breaks up double periods left after substitution, e.g. "a..b" becomes "a._b".
			s = s.Replace("..", "._");
			return s;
		}

		/// <summary>
		/// Looser than the namespace check: only a leading period and the listed path characters
		/// are rejected, so spaces pass; an empty string throws on assembly[0].
		/// </summary>
		public static bool IsValidAssemblyName(string assembly)
		{
			//Make sure we don't start with a period
			if (assembly[0] == '.')
				return false;
			//Most illegal directory/file characters aren't valid at CLR names
			if (assembly.IndexOfAny(new char[] {'/', '?', ':', '*', '"', '<', '>', '#', '%' }) != -1)
				return false;
			return true;
		}

		public static bool IsValidNamespaceName(string Namespace)
		{
			//Make sure we don't start with a number or a period
			if ( (Namespace[0] == '.') || Char.IsDigit(Namespace[0]) )
				return false;
			//No two periods together
			if ( Namespace.IndexOf("..") != -1 )
				return false;
			// Only letters, digits, '.' and '_' may appear, so "My.Tools_2" passes while
			// "My-Tools" fails.
			for(int index = 0; index < Namespace.Length; index++)
			{
				char ch = Namespace[index];
				if (! (Char.IsLetterOrDigit(ch) || ch == '.' || ch == '_') )
				{
					return false;
				}
			}
			return true;
		}

		public static string GetToolboxAlias(string toolbox)
		{
			Geoprocessor gp = new Geoprocessor();
			return GetToolboxAliasInner(toolbox, gp.IGeoProcessor);
		}

		public static string GetToolboxAlias(string toolbox, ESRI.ArcGIS.Server.IServerContext context)
		{
			Geoprocessor gp = new Geoprocessor(context);
			return GetToolboxAliasInner(toolbox, gp.IGeoProcessor);
		}

		private static string GetToolboxAliasInner(string toolbox, IGeoProcessor igp)
		{
			igp.AddToolbox(toolbox);
			IGpEnumList itbEnum = igp.ListToolboxes(null);
			string name = System.IO.Path.GetFileNameWithoutExtension(toolbox);
			string alias = null;
			string itbName = itbEnum.Next();
			// An empty string from Next ends the enumeration.
			while(itbName.Length > 0)
			{
				// Entries are matched as "name(alias)"; for "MyTools(mt)", start is 8 and len is
				// 11 - 8 - 1 = 2, giving "mt" without the closing parenthesis. If no entry
				// matches, null is returned.
				if (itbName.StartsWith(name + "("))
				{
					int start = itbName.LastIndexOf('(') + 1;
					int len = itbName.Length - start - 1;
					alias = itbName.Substring(start, len);
					break;
				}
				itbName = itbEnum.Next();
			}
			return alias;
		}

		public static StringCollection GetToolList(string toolbox)
		{
			Geoprocessor gp = new Geoprocessor();
			return GetToolListInner(toolbox, gp.IGeoProcessor);
		}
		public static StringCollection GetToolList(string toolbox, ESRI.ArcGIS.Server.IServerContext context)
		{
			Geoprocessor gp = new Geoprocessor(context);
			return GetToolListInner(toolbox, gp.IGeoProcessor);
		}
		
		private static StringCollection GetToolListInner(string toolbox, IGeoProcessor igp)
		{
			StringCollection toolNames = new StringCollection();

			string alias = GetToolboxAliasInner(toolbox, igp);
			if (alias != null)
			{
				string aliasTag = "_" + alias;
				// Tools are listed by their alias suffix, which is stripped for display, so
				// "Buffer_mt" is stored as "Buffer"; duplicates are skipped.
				IGpEnumList tools = igp.ListTools("*_" + alias);
				string tool = tools.Next();
				while(tool.Length > 0)
				{
					string displayName = tool.Replace(aliasTag, "");
					if (! toolNames.Contains(displayName))
						toolNames.Add(displayName);
					tool = tools.Next();
				}
			}
			else
			{
				IGpEnumList tools = igp.ListTools("");
				string tool = tools.Next();
				while(tool.Length > 0)
				{
					// Without an alias, only tool names containing no underscore are kept.
					if ( (tool.IndexOf("_") == -1) && (! toolNames.Contains(tool)) )
						toolNames.Add(tool);
					tool = tools.Next();
				}
			}

			return toolNames;
		}
	}
}
