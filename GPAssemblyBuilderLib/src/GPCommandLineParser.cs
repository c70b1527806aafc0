/*
 * Turns a command-line argument array into validated build settings for generating an assembly
 * from a geoprocessing toolbox, and exposes them through read-only properties. SetArgs clears all
 * state with Reset, then ProcessCommandLineArguments reads the first argument as either the /e
 * switch or a toolbox path. It hands each later argument to ProcessCommandLine, which sets a flag
 * or a name, directory, key file or version. Afterwards the toolbox file name is derived, or in /e
 * mode the version falls back to this assembly's own. Bad input raises ArgumentException naming
 * the offending text.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;

using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geoprocessing;


namespace GPAssemblyBuilderLib
{
	/// <summary>
	/// Summary description for GPCommandLineParser.
	/// </summary>
	public class GPCommandLineParser
	{
		/// <summary>
		/// Set by /e in the first position, in which case no toolbox path is read or checked.
		/// </summary>
		private bool	m_bAllESRI;
		private bool	m_bSilent;
		private bool    m_bOutputFiles;
		private bool    m_bDelaySign;

		private string  m_toolboxFullName;
		private string  m_assemblyName;
		private string  m_namespaceName;
		private string  m_outputDirectory;
		private string  m_keyFile;
		private string  m_version;
		private string  m_toolboxName;
		
		public GPCommandLineParser()
		{
			Reset();
		}

		public void Reset()
		{
			m_bSilent			= false;
			m_bAllESRI			= false;
			m_bDelaySign		= false;
			m_bOutputFiles		= false;
			m_toolboxFullName	= "";
			m_assemblyName		= "";
			m_namespaceName		= "";
			m_outputDirectory	= "";
			m_keyFile			= "";
			m_version			= "0.0.0.0";
			m_toolboxName		= "";
		}

		public void SetArgs(string[] args)
		{
			// Clearing first keeps flags and values from an earlier SetArgs call from leaking into
			// this one.
			Reset();
			ProcessCommandLineArguments(args);
		}

		private void SetToolbox(string toolbox)
		{
			// The extension test is case-sensitive, so "Tools.TBX" is rejected before the
			// existence check runs.
			if (!toolbox.EndsWith(".tbx"))
				throw new ArgumentException(string.Format("\"{0}\" is not a valid toolbox. Toolbox names must end with \".tbx\"", toolbox));
			if (!System.IO.File.Exists(toolbox))
				throw new ArgumentException(string.Format("{0} does not exist", toolbox));
			m_toolboxFullName = toolbox;
		}

		private bool IsValidVersion(string version)
		{
			Regex regex1 = new Regex("(\\d+)[.][\\d]+(([.][\\d]+)){0,2}");
			Match match = regex1.Match(version);
			return match.Success && match.Value == version;
		}

		private void ProcessCommandLineArguments(string[] args)
		{
			// args must hold at least one element; the first is positional and every later one is
			// an option.
			if (args[0] == "/e")
				m_bAllESRI = true;
			else
				SetToolbox(args[0]);

			for(int index=1; index<args.Length; index++)
			{
				ProcessCommandLine(args[index]);
			}

			if (!m_bAllESRI)
			{
				System.IO.FileInfo info = new System.IO.FileInfo(m_toolboxFullName);
				// FileInfo.Name drops the directory, so "C:\data\My Tools.tbx" gives "My Tools".
				m_toolboxName = info.Name.Replace(".tbx", "");

				if (m_namespaceName == null)
				{
					m_namespaceName = info.Name.Replace(".tbx", "").Replace(" ", "");
					if (Char.IsDigit(m_namespaceName, 0))
						m_namespaceName = "_" + m_namespaceName;
				}
				if (m_assemblyName == null)
				{
					m_assemblyName = m_toolboxName.Replace(" ", "");
					if (Char.IsDigit(m_assemblyName, 0))
						m_assemblyName = "_" + m_assemblyName;
				}
				else
				{
					// Removes an extension typed with /a so only the base name is kept.
					if (m_assemblyName.EndsWith(".dll"))
						m_assemblyName = m_assemblyName.Replace(".dll", "");
				}
			}
			else
			{
				SetEsriVersion();
			}
		}

		private void SetEsriVersion()
		{
			if (m_version == "0.0.0.0")
			{
				// Without /v, the version comes from the executing assembly, formatted with all
				// four components.
				m_version = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
			}
		}

		private void ProcessCommandLine(string s)
		{
			if (s == "/s")
			{
				m_bSilent = true;
				return;
			}
			if (s == "/f")
			{
				m_bOutputFiles = true;
				return;
			}
			if (s == "/d")
			{
				m_bDelaySign = true;
				return;
			}
			// Splitting at the first colon only keeps colons inside the value, so "/o:C:\out"
			// yields "/o" and "C:\out"; a token with no colon, even an unknown one such as "/x",
			// fails here as needing a value.
			string[] arr = s.Split(new char[] {':'}, 2);

			if (arr.Length != 2)
				throw new ArgumentException(string.Format("\"{0}\" requires a value", arr[0]));

			switch(arr[0])
			{
				case "/a":
					string assemblyName;
					assemblyName = arr[1].Trim();
					if (GPUtils.IsValidAssemblyName(assemblyName))
						m_assemblyName = assemblyName;
					else
						throw new ArgumentException(string.Format("\"{0}\" is not a valid assembly name.", assemblyName));
					break;

				case "/n":
					string namespaceName;
					namespaceName = arr[1].Trim();
					if (GPUtils.IsValidNamespaceName(namespaceName))
						m_namespaceName = namespaceName;
					else
						throw new ArgumentException(string.Format("\"{0}\" is not a valid namespace name.", namespaceName));
					break;

				case "/o":
					m_outputDirectory = arr[1].Trim();
					break;

				case "/k":
					m_keyFile = arr[1].Trim();
					break;

				case "/v":
					string version;
					version = arr[1].Trim();
					if (IsValidVersion(version))
						m_version = version;
					else
						throw new ArgumentException(string.Format("\"{0}\" is not a valid version.", version));
					break;

				default:
					throw new ArgumentException(string.Format("\"{0}\" is not a recognized option.", s));
			}
		}

		public bool Silent
		{
			get {return m_bSilent;}
		}

		public bool AllESRI
		{
			get {return m_bAllESRI;}                                 
		}

		public bool OutputFiles
		{
			get {return m_bOutputFiles;}
		}

		public bool DelaySign
		{
			get {return m_bDelaySign;}
		}

		public string ToolboxFullName
		{
			get {return m_toolboxFullName;}
		}
		
		public string AssemblyName
		{
			get {return m_assemblyName;}
		}

		public string Namespace
		{
			get {return m_namespaceName;}                             
		}

		public string OutputDirectory
		{
			get {return m_outputDirectory;}
		}

		public string KeyFile
		{
			get {return m_keyFile;}
		}

		public string Version
		{
			get {return m_version;}
		}

		public string Toolbox
		{
			get {return m_toolboxName;}
		}

	}
}
