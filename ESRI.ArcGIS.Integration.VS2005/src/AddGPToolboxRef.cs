/*
 * Runs a Visual Studio dialog that collects a toolbox file, assembly name, namespace, version and
 * signing options, then generates an assembly from that toolbox. Each edit to the text boxes or
 * the signing checkbox recomputes IsOkToFinish, so Finish is enabled only while the inputs pass
 * its checks. On Finish, OnFinish checks the assembly name and takes the host name from a UNC
 * path. GenerateAssembly then loads the builder library by reflection, sets its argument object
 * field by field, invokes CreateAssemblyFromToolbox, and collects the resulting DLL paths in
 * AssembliesToAdd.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Microsoft.Win32;

namespace ESRI.ArcGIS.Integration.VS2005 {
	/// <summary>
	/// Dialog used to create a new Geoprocessing assembly based on a selected 
	/// toolbox.
	/// </summary>
	public class AddGPToolboxRef : Form {
		private EnvDTE.DTE m_ide;
		private EnvDTE.Project m_selectedProj;
		/// <summary>
		/// Instance of the builder's GPAssemblyIDEUtil type, created by LoadGPUtilTypes; it stays
		/// null until GenerateAssembly runs.
		/// </summary>
		private object m_gpau;
		private Type m_gpauType;
		/// <summary>
		/// Argument object whose public fields are set by name before the builder call and read
		/// back afterwards for hasError, errorMessage and cancelled.
		/// </summary>
		private object m_gparg;
		private Type m_gpargType;
		/// <summary>
		/// Full paths of the generated DLLs; entries are added on each successful generation and
		/// never removed.
		/// </summary>
		private StringCollection m_AssembliesToAdd;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Panel pnlPicture;
		private System.Windows.Forms.PictureBox picIcon;
		private System.Windows.Forms.Label lblDesc;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.GroupBox gbSigningOptions;
		private System.Windows.Forms.CheckBox cbDelaySign;
		private System.Windows.Forms.TextBox tbKeyfile;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button btnBrowseKeyfile;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbAssemblyName;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox cbSignAssembly;
		private System.Windows.Forms.TextBox tbToolbox;
		private VersionTextBox tbAssemblyVersion;
		private TextBox tbNamespace;
		private Label label1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="ide">IDE</param>
		public AddGPToolboxRef(DTE ide) {
			InitializeComponent();

			CenterToScreen();
			m_ide = ide;
			// The project is captured once, and GenerateAssembly reads its FullPath property to
			// choose the output directory for the generated assembly.
			m_selectedProj = IDEWorker.GetSelectedProject(ide, true);
			m_AssembliesToAdd = new StringCollection();
		}

		private void LoadGPUtilTypes() {
			// Loads the builder library from the integration bin folder; each call creates fresh
			// instances of both types, so argument values from an earlier attempt do not carry
			// over.
			Assembly a = Assembly.LoadFrom(GetAssemblyBuilderUtilityDirectory() + "\\GPAssemblyBuilderLib.dll");
			m_gpauType = a.GetType("GPAssemblyBuilderLib.GPAssemblyIDEUtil");
			m_gpargType = a.GetType("GPAssemblyBuilderLib.GPAssemblyIDEUtilArgs");

			m_gpau = Activator.CreateInstance(m_gpauType);
			m_gparg = Activator.CreateInstance(m_gpargType);
		}

		/// <summary>
		/// Property containing assembly names to be added to the project.
		/// </summary>
		/// <remarks>
		/// This property is set after user selects toolbox, returns names of 
		/// assemblies created.
		/// </remarks>
		public StringCollection AssembliesToAdd {
			get {
				return m_AssembliesToAdd;
			}
		}

		/// <summary>
		/// Generates the default assembly name based on the toolbox name.
		/// </summary>
		private string DefaultAssemblyName() {
			// Example: "My Tools-2.tbx" becomes "MyTools-2", then the '-' becomes '_', giving
			// "MyTools_2"; "3D Tools.tbx" becomes "_3DTools" because of the leading-digit rule.
			string asmName = Path.GetFileNameWithoutExtension(tbToolbox.Text).Replace(" ","");
			if (Char.IsDigit(asmName,0)) {
				asmName = "_" + asmName;
			}
			for (int i = 0; i < asmName.Length; i++) {
				char ch = asmName[i];
				if (!Char.IsLetterOrDigit(ch) && ch != '.' && ch != '_') {
					// Replace changes every copy of the character but keeps the length, so the
					// index loop stays in range.
					asmName = asmName.Replace(ch, '_');
				}
			}
			// Replace works on non-overlapping pairs, so "a...b" becomes "a._.b", which leaves no
			// two dots next to each other.
			asmName = asmName.Replace("..", "._");
			return asmName;
		}

		/// <summary>
		/// Generates the default namespace name based on the toolbox name.
		/// </summary>
		private string DefaultNamespace() {
			string nameSpace = Path.GetFileNameWithoutExtension(tbToolbox.Text).Replace(" ","");
			// Unlike the assembly name, a leading '.' is also prefixed here, so ".Tools" becomes
			// "_.Tools".
			if (Char.IsDigit(nameSpace, 0) || nameSpace[0] == '.') {
				nameSpace = "_" + nameSpace;
			}
			for (int i = 0; i < nameSpace.Length; i++) {
				char ch = nameSpace[i];
				if (!Char.IsLetterOrDigit(ch) && ch != '.' && ch != '_') {
					nameSpace = nameSpace.Replace(ch, '_');
				}
			}
			nameSpace = nameSpace.Replace("..", "._");
			return nameSpace; 
		}

		private bool IsValidToolbox(string name) {
			// The ".tbx" check is case-sensitive, and the length test requires at least one
			// character before the extension.
			return (name.Length > 4) && name.EndsWith(".tbx");
		}

		private void OnToolboxNameChanged() {
			// Whenever the path names an existing toolbox, the defaults overwrite any name or
			// namespace the user typed earlier.
			if (IsValidToolbox(tbToolbox.Text) && File.Exists(tbToolbox.Text)) {
				tbAssemblyName.Text = DefaultAssemblyName();
				tbNamespace.Text = DefaultNamespace();
			} 
			btnNext.Enabled = IsOkToFinish();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddGPToolboxRef));
			this.btnNext = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pnlPicture = new System.Windows.Forms.Panel();
			this.picIcon = new System.Windows.Forms.PictureBox();
			this.lblDesc = new System.Windows.Forms.Label();
			this.lblTitle = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.gbSigningOptions = new System.Windows.Forms.GroupBox();
			this.cbDelaySign = new System.Windows.Forms.CheckBox();
			this.tbKeyfile = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.btnBrowseKeyfile = new System.Windows.Forms.Button();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.tbToolbox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tbAssemblyName = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cbSignAssembly = new System.Windows.Forms.CheckBox();
			this.tbAssemblyVersion = new VersionTextBox();
			this.tbNamespace = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pnlPicture.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
			this.gbSigningOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnNext
			// 
			this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNext.Enabled = false;
			this.btnNext.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnNext.Location = new System.Drawing.Point(258, 402);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(72, 24);
			this.btnNext.TabIndex = 5;
			this.btnNext.Text = "&Finish";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Location = new System.Drawing.Point(16, 378);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(472, 8);
			this.groupBox1.TabIndex = 16;
			this.groupBox1.TabStop = false;
			// 
			// pnlPicture
			// 
			this.pnlPicture.BackColor = System.Drawing.SystemColors.Window;
			this.pnlPicture.Controls.Add(this.picIcon);
			this.pnlPicture.Controls.Add(this.lblDesc);
			this.pnlPicture.Controls.Add(this.lblTitle);
			this.pnlPicture.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlPicture.Location = new System.Drawing.Point(0, 0);
			this.pnlPicture.Name = "pnlPicture";
			this.pnlPicture.Size = new System.Drawing.Size(502, 80);
			this.pnlPicture.TabIndex = 14;
			// 
			// picIcon
			// 
			this.picIcon.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.picIcon.Image = ((System.Drawing.Image)(resources.GetObject("picIcon.Image")));
			this.picIcon.Location = new System.Drawing.Point(399, 12);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(91, 53);
			this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.picIcon.TabIndex = 3;
			this.picIcon.TabStop = false;
			// 
			// lblDesc
			// 
			this.lblDesc.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDesc.Location = new System.Drawing.Point(32, 40);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new System.Drawing.Size(368, 32);
			this.lblDesc.TabIndex = 1;
			this.lblDesc.Text = "Specify a toolbox and generated assembly options.";
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.Location = new System.Drawing.Point(16, 16);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(376, 24);
			this.lblTitle.TabIndex = 0;
			this.lblTitle.Text = "Add a Geoprocessing Toolbox Reference";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCancel.Location = new System.Drawing.Point(339, 402);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "&Cancel";
			// 
			// btnHelp
			// 
			this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnHelp.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnHelp.Location = new System.Drawing.Point(417, 402);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(72, 24);
			this.btnHelp.TabIndex = 7;
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(48, 193);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(184, 24);
			this.label6.TabIndex = 6;
			this.label6.Text = "Generated Assembly Version:";
			// 
			// gbSigningOptions
			// 
			this.gbSigningOptions.Controls.Add(this.cbDelaySign);
			this.gbSigningOptions.Controls.Add(this.tbKeyfile);
			this.gbSigningOptions.Controls.Add(this.label5);
			this.gbSigningOptions.Controls.Add(this.btnBrowseKeyfile);
			this.gbSigningOptions.Location = new System.Drawing.Point(48, 268);
			this.gbSigningOptions.Name = "gbSigningOptions";
			this.gbSigningOptions.Size = new System.Drawing.Size(392, 96);
			this.gbSigningOptions.TabIndex = 4;
			this.gbSigningOptions.TabStop = false;
			this.gbSigningOptions.Text = "Signed Assembly Settings";
			// 
			// cbDelaySign
			// 
			this.cbDelaySign.Location = new System.Drawing.Point(16, 64);
			this.cbDelaySign.Name = "cbDelaySign";
			this.cbDelaySign.Size = new System.Drawing.Size(104, 24);
			this.cbDelaySign.TabIndex = 2;
			this.cbDelaySign.Text = "Delay Sign";
			// 
			// tbKeyfile
			// 
			this.tbKeyfile.Location = new System.Drawing.Point(16, 40);
			this.tbKeyfile.Name = "tbKeyfile";
			this.tbKeyfile.Size = new System.Drawing.Size(320, 20);
			this.tbKeyfile.TabIndex = 0;
			this.tbKeyfile.TextChanged += new System.EventHandler(this.tbKeyfile_TextChanged);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(48, 24);
			this.label5.TabIndex = 7;
			this.label5.Text = "Keyfile:";
			// 
			// btnBrowseKeyfile
			// 
			this.btnBrowseKeyfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowseKeyfile.Location = new System.Drawing.Point(344, 40);
			this.btnBrowseKeyfile.Name = "btnBrowseKeyfile";
			this.btnBrowseKeyfile.Size = new System.Drawing.Size(32, 20);
			this.btnBrowseKeyfile.TabIndex = 1;
			this.btnBrowseKeyfile.Text = "...";
			this.btnBrowseKeyfile.Click += new System.EventHandler(this.btnBrowseKeyfile_Click);
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowse.Location = new System.Drawing.Point(448, 112);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(32, 20);
			this.btnBrowse.TabIndex = 1;
			this.btnBrowse.Text = "...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// tbToolbox
			// 
			this.tbToolbox.Location = new System.Drawing.Point(48, 112);
			this.tbToolbox.Name = "tbToolbox";
			this.tbToolbox.Size = new System.Drawing.Size(392, 20);
			this.tbToolbox.TabIndex = 0;
			this.tbToolbox.TextChanged += new System.EventHandler(this.tbToolbox_TextChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(48, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 24);
			this.label2.TabIndex = 33;
			this.label2.Text = "Toolbox:";
			// 
			// tbAssemblyName
			// 
			this.tbAssemblyName.Location = new System.Drawing.Point(48, 160);
			this.tbAssemblyName.Name = "tbAssemblyName";
			this.tbAssemblyName.Size = new System.Drawing.Size(185, 20);
			this.tbAssemblyName.TabIndex = 2;
			this.tbAssemblyName.TextChanged += new System.EventHandler(this.tbAssemblyName_TextChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(48, 144);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(200, 24);
			this.label4.TabIndex = 26;
			this.label4.Text = "Generated Assembly Name:";
			// 
			// cbSignAssembly
			// 
			this.cbSignAssembly.Checked = true;
			this.cbSignAssembly.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbSignAssembly.Location = new System.Drawing.Point(48, 242);
			this.cbSignAssembly.Name = "cbSignAssembly";
			this.cbSignAssembly.Size = new System.Drawing.Size(212, 24);
			this.cbSignAssembly.TabIndex = 5;
			this.cbSignAssembly.Text = "Sign the Generated Assembly";
			this.cbSignAssembly.CheckedChanged += new System.EventHandler(this.cbSignAssembly_CheckedChanged);
			// 
			// tbAssemblyVersion
			// 
			this.tbAssemblyVersion.BackColor = System.Drawing.SystemColors.Control;
			this.tbAssemblyVersion.Location = new System.Drawing.Point(48, 208);
			this.tbAssemblyVersion.Name = "tbAssemblyVersion";
			this.tbAssemblyVersion.Size = new System.Drawing.Size(168, 20);
			this.tbAssemblyVersion.TabIndex = 4;
			this.tbAssemblyVersion.TextChanged += new System.EventHandler(this.tbAssemblyVersion_TextChanged);
			// 
			// tbNamespace
			// 
			this.tbNamespace.Location = new System.Drawing.Point(255, 160);
			this.tbNamespace.Name = "tbNamespace";
			this.tbNamespace.Size = new System.Drawing.Size(185, 20);
			this.tbNamespace.TabIndex = 3;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(255, 144);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(200, 24);
			this.label1.TabIndex = 35;
			this.label1.Text = "Generated Assembly Namespace:";
			// 
			// AddGPToolboxRef
			// 
			this.ClientSize = new System.Drawing.Size(502, 438);
			this.Controls.Add(this.tbNamespace);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbAssemblyVersion);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.gbSigningOptions);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.tbToolbox);
			this.Controls.Add(this.tbAssemblyName);
			this.Controls.Add(this.cbSignAssembly);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.pnlPicture);
			this.Controls.Add(this.btnNext);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(512, 474);
			this.MinimumSize = new System.Drawing.Size(512, 474);
			this.Name = "AddGPToolboxRef";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "ArcGIS Toolbox Reference";
			this.Load += new System.EventHandler(this.AddGPToolboxRef_Load);
			this.pnlPicture.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
			this.gbSigningOptions.ResumeLayout(false);
			this.gbSigningOptions.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Returns true only when the builder reports no error, no cancellation and a true result;
		/// builder warnings alone still count as success.
		/// </summary>
		private bool GenerateAssembly(string toolbox, string remoteMachine) {

			this.LoadGPUtilTypes();

			// The generated assembly is written next to the project file, and the same directory
			// is used below to build the main DLL path.
			string projFile = m_selectedProj.Properties.Item("FullPath").Value.ToString();
			FileInfo projInfo = new FileInfo(projFile);

			// assign arguments
			m_gpargType.GetField("assemblyName").SetValue(m_gparg, tbAssemblyName.Text);
			m_gpargType.GetField("namespaceName").SetValue(m_gparg, tbNamespace.Text);
			m_gpargType.GetField("outputDirectory").SetValue(m_gparg, projInfo.DirectoryName);
			m_gpargType.GetField("toolbox").SetValue(m_gparg, toolbox);
			m_gpargType.GetField("version").SetValue(m_gparg, tbAssemblyVersion.Text);
			m_gpargType.GetField("signAssembly").SetValue(m_gparg, cbSignAssembly.Checked);
			m_gpargType.GetField("delaySign").SetValue(m_gparg, cbDelaySign.Checked);
			m_gpargType.GetField("keyfile").SetValue(m_gparg, tbKeyfile.Text);
			m_gpargType.GetField("remoteMachine").SetValue(m_gparg, remoteMachine);
			// The form itself is passed so the builder can own any windows it shows.
			m_gpargType.GetField("form").SetValue(m_gparg, this);

			// Slots 1 and 2 are filled in by the builder and read after the call as the error list
			// and the list of extra assemblies.
			object[] args = new object[3] {m_gparg, null, null};
			string curDir = Directory.GetCurrentDirectory();
			// The builder runs with its own folder as the current directory. The previous
			// directory is put back once the call returns or throws.
			Directory.SetCurrentDirectory(this.GetAssemblyBuilderUtilityDirectory());
			bool result;
			try {
				result = (bool)m_gpauType.InvokeMember("CreateAssemblyFromToolbox", BindingFlags.InvokeMethod, null, m_gpau, args);
			} finally {
				Directory.SetCurrentDirectory(curDir);
			}
			ArrayList errors = args[1] as ArrayList;
			ArrayList assemblies = args[2] as ArrayList;

			// check for errors
			bool hasError = (bool)m_gpargType.GetField("hasError").GetValue(m_gparg);
			if (hasError) {
				string error = (string)m_gpargType.GetField("errorMessage").GetValue(m_gparg);
				MessageBox.Show(this, error, "Add ArcGIS Toolbox Reference", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			
			// check if operation was cancelled
			bool cancelled = (bool)m_gpargType.GetField("cancelled").GetValue(m_gparg);
			if (cancelled) {
				MessageBox.Show("Assembly generation cancelled.", "Add ArcGIS Toolbox Reference");
				return false;
			}

			if (!result) {
				MessageBox.Show("Could not create the assembly.", "Add ArcGIS Toolbox Reference");
				return false;
			}

			// The main DLL path is built from the project directory and the typed name, not taken
			// from the builder's output list.
			m_AssembliesToAdd.Add(projInfo.DirectoryName + @"\" + tbAssemblyName.Text + ".dll");

			if (assemblies != null) {
				for (int i = 0; i < assemblies.Count; i++) {
					m_AssembliesToAdd.Add((string)assemblies[i]);
				}
			}
			
			// Errors at this point are only shown in a list dialog; the assembly paths are already
			// recorded and the method still returns true.
			if (errors.Count > 0) {
				using (AddToolboxErrors err = new AddToolboxErrors(errors))
					err.ShowDialog();
				return true;
			}
			
			return true;
		}

		private string GetAssemblyBuilderUtilityDirectory() {
			return PackageUtility.IntegrationBin;
		}

		private string GetMyToolboxDirectory() {
			try {
				// Any failure, or a missing key, gives null, and the browse dialog then opens in
				// its default folder.
				RegistryKey toolboxKey = Registry.CurrentUser.OpenSubKey(@"Software\ESRI\ArcToolbox\Settings");
				if (toolboxKey != null) {
					string dir = (string)toolboxKey.GetValue("My Toolboxes Folder");
					toolboxKey.Close();
					return dir;
				} else {
					return null;
				}
			} catch (Exception) {
				return null;
			}
		}

		private bool IsValidAssemblyName(string assembly) {
			// Callers reach this only through Finish, which is enabled only when the name is
			// non-empty, so index 0 exists.
			if (assembly[0] == '.') {
				return false;
			}

			// chech for invalid chars
			if (assembly.IndexOfAny(new char[] {'/', '?', ':', '*', '"', '<', '>', '#', '%'}) != -1) {
				return false;
			} 

			return true;
		}

		/// <summary>
		/// The namespace is not checked here; a keyfile is required to exist only when signing is
		/// enabled.
		/// </summary>
		private bool IsOkToFinish() {
			if (!IsValidToolbox(tbToolbox.Text)) {
				return false;
			}
			if (!File.Exists(tbToolbox.Text)) {
				return false;
			}
			if (tbAssemblyName.Text.Length == 0) {
				return false;
			}

			if (tbAssemblyVersion.Text.Length == 0) {
				return false;
			}
			
			if (cbSignAssembly.Checked && !File.Exists(tbKeyfile.Text)) {
				return false;
			}
			return true;
		}

		private void tbToolbox_TextChanged(object sender, System.EventArgs e) {
			OnToolboxNameChanged();
		}

		private void btnBrowse_Click(object sender, System.EventArgs e) {
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title = "Select a Toolbox";
			ofd.Filter = "Toolbox Files (*.tbx)|*.tbx";
			string myToolboxDir = GetMyToolboxDirectory();
			if (myToolboxDir != null) {
				ofd.InitialDirectory = myToolboxDir;
			}
			
			// Setting tbToolbox.Text raises TextChanged, which fills in the default name and
			// namespace and re-evaluates Finish.
			if (ofd.ShowDialog(this) == DialogResult.OK) {
				tbToolbox.Text = ofd.FileName;
			}
		}

		private void OnFinish()
		{
			if (!IsValidAssemblyName(tbAssemblyName.Text)) {
				MessageBox.Show(this, "Invalid assembly name.", "Add ArcGIS Toolbox Reference", 
								MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
			// determine if toolbox is on remote machine
			if (tbToolbox.Text.StartsWith(@"\\")) {
				// For "\\server\share\a.tbx", IndexOf finds the backslash at index 8, and
				// Substring(2, 6) returns "server".
				string remote = tbToolbox.Text.Substring(2, tbToolbox.Text.IndexOf(@"\", 2) - 2);
				if (GenerateAssembly(tbToolbox.Text, remote)) {
					// Setting DialogResult closes the modal dialog; if generation fails, the
					// dialog stays open so the user can change the inputs and try again.
					base.DialogResult = DialogResult.OK;
					return;
				}
			} else {
				if (GenerateAssembly(tbToolbox.Text, null)) {
					base.DialogResult = DialogResult.OK;
					return;
				}
			}
		}

		private void btnNext_Click(object sender, System.EventArgs e) {
			OnFinish();
		}

		private void cbSignAssembly_CheckedChanged(object sender, System.EventArgs e) {
			// Disabling the group disables the keyfile box, its browse button and the delay-sign
			// option together.
			gbSigningOptions.Enabled = cbSignAssembly.Checked;
			btnNext.Enabled = IsOkToFinish();
		}

		private void btnBrowseKeyfile_Click(object sender, System.EventArgs e) {
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title = "Select a Keyfile";
			if (ofd.ShowDialog(this) == DialogResult.OK) {
				tbKeyfile.Text = ofd.FileName;
			}
		}

		private void tbAssemblyName_TextChanged(object sender, System.EventArgs e) {
			// An empty name disables Finish directly; otherwise the full IsOkToFinish checks
			// decide.
			if (tbAssemblyName.Text.Length > 0) {
				btnNext.Enabled = IsOkToFinish();
			} else {
				btnNext.Enabled = false;
			}		
		}

		private void tbKeyfile_TextChanged(object sender, System.EventArgs e) {
			btnNext.Enabled = IsOkToFinish();
		}

		private void tbAssemblyVersion_TextChanged(object sender, System.EventArgs e) {
			btnNext.Enabled = IsOkToFinish();
		}
		
		private void btnHelp_Click(object sender, System.EventArgs e) {
			IDEWorker.ShowVSHelp(m_ide, @"ms-help://ESRI.EDNv9.2/NET/462f5942-7928-44d6-b85b-56dc1a0d2ac4.htm");
		}

		private void AddGPToolboxRef_Load(object sender, System.EventArgs e)
		{
			// set resource strings
			lblTitle.Text = ArcGISIntegration.GetResourceString("ToolboxBanner");
			// Designer texts are replaced at load time with resource strings, so the labels seen
			// at run time come from the resources.
			lblDesc.Text = ArcGISIntegration.GetResourceString("ToolboxDescription");
			btnHelp.Text = ArcGISIntegration.GetResourceString("ButtonHelp");
			label2.Text = ArcGISIntegration.GetResourceString("ToolboxBrowse");
			label4.Text = ArcGISIntegration.GetResourceString("ToolboxGeneratedAssembly");
			label6.Text = ArcGISIntegration.GetResourceString("ToolboxGeneratedVersion");
			cbSignAssembly.Text = ArcGISIntegration.GetResourceString("ToolboxSignAssembly");
			gbSigningOptions.Text = ArcGISIntegration.GetResourceString("ToolboxSettings");
			label5.Text = ArcGISIntegration.GetResourceString("ToolboxKeyfile");
			cbDelaySign.Text = ArcGISIntegration.GetResourceString("ToolboxDelaySign");
			btnHelp.Text = ArcGISIntegration.GetResourceString("ButtonHelp");
			btnNext.Text = ArcGISIntegration.GetResourceString("ButtonOK");
			btnCancel.Text = ArcGISIntegration.GetResourceString("ButtonCancel");
			this.Text = ArcGISIntegration.GetResourceString("ToolboxTitle");
		}
	}
}
