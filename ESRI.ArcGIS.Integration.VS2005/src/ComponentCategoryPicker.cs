/*
 * Holds the compcat.xml categories in memory and edits one class's choice of them at a time.
 * Callers use Select to load a class's category IDs into the checked list. Custom property changes
 * go onto the class at once, while the checked state is read back through CheckedCategories.
 * OutputCode turns the checked list into register and unregister functions inside a named region
 * that AddRegistration can later find and replace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using EnvDTE;

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>
	/// Picks the component categories a class registers in. lstCategories lists the categories
	/// chosen for the class (item Name = category ID, checked = registered); "Categories..." opens
	/// CategoryGroup to choose them by group, and the property grid edits the custom properties of
	/// the selected category. The categories come from compcat.xml in PackageUtility.SDKPackageXMLDir:
	///   &lt;ComponentCategories&gt;&lt;Category id catids caption name desktop engine server&gt;
	///   &lt;Description/&gt;&lt;Group/&gt;...&lt;Property name value/&gt;...&lt;/Category&gt;...
	/// </summary>
	internal class ComponentCategoryPicker : UserControl
	{
		/// <summary>
		/// The group chosen before the user picks groups in CategoryGroup.
		/// </summary>
		public const string CommonGroup = "*Common";
		/// <summary>
		/// Region name shared with AddRegistration, which finds existing code by this exact header.
		/// </summary>
		public const string RegistrationRegion = "Component category registration";
		public const string CategoryNamespace = "ESRI.ArcGIS.ADF.CATIDs";
		public const string CategoryAssembly = "ESRI.ArcGIS.ADF";

		internal ListView lstCategories;
		private ColumnHeader colName;
		private ColumnHeader colCatIDs;
		private Button btnGroups;
		private PropertyGrid propCategory;
		private SplitContainer split;

		/// <summary>
		/// Keyed by the category GUID in braced upper-case form, compared case-insensitively and
		/// enumerated in key order; a repeated id in the file replaces the earlier entry.
		/// </summary>
		private readonly SortedList<string, CompCategory> m_categories = new SortedList<string, CompCategory>(StringComparer.OrdinalIgnoreCase);
		private readonly StringCollection m_selectedGroups = new StringCollection();
		/// <summary>
		/// The class being edited; null after Clear, which stops the groups button and property
		/// edits.
		/// </summary>
		private CodeClassCategory m_current;

		public ComponentCategoryPicker()
		{
			InitializeComponent();
			m_selectedGroups.Add(CommonGroup);
			string file = Path.Combine(PackageUtility.SDKPackageXMLDir, "compcat.xml");
			// Without the file the picker has no categories, so every ID is shown as itself and no
			// code is written for it.
			if (File.Exists(file))
				ReadCategories(file);
		}

		/// <summary>
		/// Lays out the checked list with its groups button above the property grid in a horizontal
		/// split.
		/// </summary>
		private void InitializeComponent()
		{
			this.lstCategories = new ListView();
			this.colName = new ColumnHeader();
			this.colCatIDs = new ColumnHeader();
			this.btnGroups = new Button();
			this.propCategory = new PropertyGrid();
			this.split = new SplitContainer();
			this.split.Panel1.SuspendLayout();
			this.split.Panel2.SuspendLayout();
			this.SuspendLayout();
			this.colName.Text = "Component category";
			this.colName.Width = 200;
			this.colCatIDs.Text = "CATIDs";
			this.colCatIDs.Width = 120;
			this.lstCategories.CheckBoxes = true;
			this.lstCategories.Columns.AddRange(new ColumnHeader[] { this.colName, this.colCatIDs });
			this.lstCategories.Dock = DockStyle.Fill;
			this.lstCategories.FullRowSelect = true;
			this.lstCategories.HideSelection = false;
			this.lstCategories.MultiSelect = false;
			this.lstCategories.Name = "lstCategories";
			this.lstCategories.View = View.Details;
			this.lstCategories.SelectedIndexChanged += new EventHandler(this.lstCategories_SelectedIndexChanged);
			this.btnGroups.Dock = DockStyle.Bottom;
			this.btnGroups.Name = "btnGroups";
			this.btnGroups.Text = "Categories...";
			this.btnGroups.Click += new EventHandler(this.btnGroups_Click);
			this.propCategory.Dock = DockStyle.Fill;
			this.propCategory.HelpVisible = false;
			this.propCategory.Name = "propCategory";
			this.propCategory.ToolbarVisible = false;
			this.propCategory.PropertyValueChanged += new PropertyValueChangedEventHandler(this.propCategory_PropertyValueChanged);
			this.split.Dock = DockStyle.Fill;
			this.split.Orientation = Orientation.Horizontal;
			this.split.Panel1.Controls.Add(this.lstCategories);
			this.split.Panel1.Controls.Add(this.btnGroups);
			this.split.Panel2.Controls.Add(this.propCategory);
			this.Controls.Add(this.split);
			this.Name = "ComponentCategoryPicker";
			this.Size = new System.Drawing.Size(360, 300);
			this.split.Panel1.ResumeLayout(false);
			this.split.Panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Fills m_categories from the Category elements; absent attributes read as empty text.
		/// </summary>
		private void ReadCategories(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			foreach (XmlElement node in doc.SelectNodes("ComponentCategories/Category"))
			{
				XmlNode desc = node.SelectSingleNode("Description");
				// A missing or malformed id attribute makes the Guid constructor throw, which
				// fails the picker's constructor.
				CompCategory cat = new CompCategory(new Guid(node.GetAttribute("id")), node.GetAttribute("catids"),
					node.GetAttribute("caption"), desc == null ? string.Empty : desc.InnerText.Trim(), node.GetAttribute("name"));
				// Flags and property values are true only for the exact lower-case text true.
				cat.IsDesktop = node.GetAttribute("desktop") == "true";
				cat.IsEngine = node.GetAttribute("engine") == "true";
				cat.IsServer = node.GetAttribute("server") == "true";
				List<string> groups = new List<string>();
				foreach (XmlNode group in node.SelectNodes("Group"))
					groups.Add(group.InnerText.Trim());
				cat.Groups = groups.ToArray();
				foreach (XmlElement prop in node.SelectNodes("Property"))
					cat.CustomProperties[prop.GetAttribute("name")] = prop.GetAttribute("value") == "true";
				// This key form matches the IDs that ReadRegistration builds and Select
				// upper-cases.
				m_categories[cat.GUID.ToString("B").ToUpperInvariant()] = cat;
			}
		}

		#region Category data
		/// <summary>Every group name of the categories, sorted, "*Common" among them.</summary>
		public string[] FilterGroups
		{
			get
			{
				List<string> groups = new List<string>();
				foreach (CompCategory cat in m_categories.Values)
					foreach (string group in cat.Groups)
						if (!groups.Contains(group))
							groups.Add(group);
				// The asterisk sorts before letters in ordinal order, so *Common comes ahead of
				// letter-named groups.
				groups.Sort(StringComparer.OrdinalIgnoreCase);
				return groups.ToArray();
			}
		}

		/// <summary>The groups chosen last in CategoryGroup.</summary>
		public StringCollection SelectedGroups
		{
			get { return m_selectedGroups; }
		}

		/// <summary>
		/// Looks up by the braced upper-case key, case-insensitively; an unknown ID gives null.
		/// </summary>
		public CompCategory Category(string catID)
		{
			CompCategory cat;
			return m_categories.TryGetValue(catID, out cat) ? cat : null;
		}

		/// <summary>The category whose CATIDs utility class has this name, or null.</summary>
		public CompCategory CategoryByUtilityClass(string utilClass)
		{
			// Returns the first category in key order whose CATIDs equals the name exactly,
			// case-sensitively.
			foreach (CompCategory cat in m_categories.Values)
				if (cat.CATIDs == utilClass)
					return cat;
			return null;
		}

		public string CategoryFriendlyName(string catID)
		{
			CompCategory cat = Category(catID);
			// An unknown ID is shown as the ID itself.
			return cat == null ? catID : cat.Name;
		}

		public string[] Groups(string catID)
		{
			CompCategory cat = Category(catID);
			return cat == null ? new string[0] : cat.Groups;
		}

		/// <summary>
		/// The IDs of the categories in any of the groups; with installedOnly, only those that apply
		/// to an installed product.
		/// </summary>
		public StringCollection GetCategories(string[] groups, bool installedOnly)
		{
			StringCollection ids = new StringCollection();
			foreach (KeyValuePair<string, CompCategory> entry in m_categories)
			{
				bool inGroup = false;
				foreach (string group in entry.Value.Groups)
					inGroup |= Array.IndexOf(groups, group) > -1;
				// installedOnly also drops categories none of whose products has an installed SDK.
				if (inGroup && (!installedOnly || IsInstalled(entry.Value)))
					ids.Add(entry.Key);
			}
			return ids;
		}

		private static bool IsInstalled(CompCategory cat)
		{
			return (cat.IsDesktop && InstallConfiguration.ArcGISSDKInstalled(ArcGISProduct.Desktop))
				|| (cat.IsEngine && InstallConfiguration.ArcGISSDKInstalled(ArcGISProduct.Engine))
				|| (cat.IsServer && InstallConfiguration.ArcGISSDKInstalled(ArcGISProduct.Server));
		}
		#endregion

		#region Selection
		/// <summary>
		/// Shows the categories for the class (its CodeClass may be null), all checked; they are
		/// also its checked categories from now on.
		/// </summary>
		public void Select(CodeClassCategory classCategory, StringCollection categories)
		{
			m_current = classCategory;
			// The class gets a new collection; passing its own CheckedCategories still works,
			// because the loop reads the old one.
			m_current.CheckedCategories = new StringCollection();
			lstCategories.Items.Clear();
			propCategory.SelectedObject = null;
			// IDs are upper-cased so they match the dictionary keys.
			foreach (string id in categories)
				AddCategoryItem(id.ToUpperInvariant());
		}

		private void AddCategoryItem(string id)
		{
			ListViewItem item = new ListViewItem(CategoryFriendlyName(id));
			CompCategory cat = Category(id);
			item.SubItems.Add(cat == null ? string.Empty : cat.CATIDs);
			item.Name = id;
			item.Checked = true;
			lstCategories.Items.Add(item);
			// A repeated ID is recorded only once in the class's list.
			if (!m_current.CheckedCategories.Contains(id))
				m_current.CheckedCategories.Add(id);
		}

		/// <summary>
		/// Empties the list and grid and drops the current class, as AddRegistration does before
		/// reading new classes.
		/// </summary>
		public void Clear()
		{
			lstCategories.Items.Clear();
			propCategory.SelectedObject = null;
			m_current = null;
		}

		/// <summary>The IDs of the checked categories.</summary>
		public StringCollection CheckedCategories
		{
			get
			{
				StringCollection ids = new StringCollection();
				// Built from the list on each call; unchecking an item changes the class's own
				// list only when a caller copies this back.
				foreach (ListViewItem item in lstCategories.CheckedItems)
					ids.Add(item.Name);
				return ids;
			}
		}

		private void btnGroups_Click(object sender, EventArgs e)
		{
			if (m_current == null)
				return;
			using (CategoryGroup dlg = new CategoryGroup(this))
			{
				dlg.FillList();
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				// The chosen groups are kept in SelectedGroups, and the dialog's categories
				// replace the whole list, all checked.
				m_selectedGroups.Clear();
				m_selectedGroups.AddRange(dlg.SelectedGroups);
				Select(m_current, dlg.SelectedCategories);
			}
		}

		/// <summary>
		/// Shows the selected category's custom properties for the current class; an unknown ID
		/// leaves the grid empty.
		/// </summary>
		private void lstCategories_SelectedIndexChanged(object sender, EventArgs e)
		{
			propCategory.SelectedObject = null;
			if (lstCategories.SelectedItems.Count == 0 || m_current == null)
				return;
			string id = lstCategories.SelectedItems[0].Name;
			CompCategory cat = Category(id);
			if (cat == null)
				return;
			// The grid edits a clone, so the compcat.xml defaults stay unchanged, and the class's
			// stored values are laid over it. Example: a default of false with a stored true shows
			// true.
			CompCategory shown = cat.Clone();
			Hashtable props = m_current.GetCustomProperties(id);
			if (props != null)
				foreach (DictionaryEntry prop in props)
					shown.CustomProperties[prop.Key] = prop.Value;
			propCategory.SelectedObject = shown;
		}

		private void propCategory_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			CompCategory shown = propCategory.SelectedObject as CompCategory;
			// A copy of the whole table is stored per class and category, so the stored table does
			// not share the grid object's table.
			if (shown != null && m_current != null && lstCategories.SelectedItems.Count > 0)
				m_current.SetCustomProperties(lstCategories.SelectedItems[0].Name, (Hashtable)shown.CustomProperties.Clone());
		}
		#endregion

		#region Code
		/// <summary>
		/// Writes the registration of the checked categories into the class: COM register and
		/// unregister functions that register the class's key with each category's CATIDs utility
		/// class (custom properties as values of that key), plus the import and the reference
		/// they need. Nothing is written when no category is checked.
		/// </summary>
		public void OutputCode(CodeClass cclass)
		{
			// Reads the picker's list, not the class's CheckedCategories, so the caller must
			// Select the class first.
			StringCollection ids = CheckedCategories;
			if (ids.Count == 0)
				return;
			bool isVB = cclass.Language == CodeModelLanguageConstants.vsCMLanguageVB;
			EditPoint insertAt = CodeInsertionPoint.ValidCodeInsertion(cclass, true);
			// With no insertion point nothing is written, and no import or reference is added
			// either.
			if (insertAt == null)
				return;
			insertAt.Insert(RegistrationCode(ids, isVB));
			// Formatting the whole class indents the inserted text, which is built without
			// indentation.
			cclass.StartPoint.CreateEditPoint().SmartFormat(cclass.EndPoint);

			CodePump.AddUsingStatements(new string[] { CategoryNamespace }, cclass.ProjectItem, true);
			StringCollection refs = new StringCollection();
			refs.Add(CategoryAssembly);
			IDEWorker.AddReferences(cclass.ProjectItem.ContainingProject, refs, false);
		}

		private string RegistrationCode(StringCollection ids, bool isVB)
		{
			StringBuilder register = new StringBuilder();
			StringBuilder unregister = new StringBuilder();
			string end = isVB ? "" : ";";
			foreach (string id in ids)
			{
				CompCategory cat = Category(id);
				// IDs with no category are left out of both functions.
				if (cat == null)
					continue;
				register.AppendFormat("{0}.Register(regKey){1}{2}", cat.CATIDs, end, Environment.NewLine);
				// The class's stored values win; with none, the compcat.xml defaults are written.
				Hashtable props = m_current == null ? null : m_current.GetCustomProperties(id);
				if (props == null)
					props = cat.CustomProperties;
				// Bool values print as True or False, the text ReadRegistration parses back.
				// Example: a category with CATIDs X and property P set gives X.Register(regKey);
				// followed by a SetValue line with "P", "True".
				foreach (DictionaryEntry prop in props)
					register.AppendFormat("Microsoft.Win32.Registry.SetValue(regKey, \"{0}\", \"{1}\"){2}{3}", prop.Key, prop.Value, end, Environment.NewLine);
				unregister.AppendFormat("{0}.Unregister(regKey){1}{2}", cat.CATIDs, end, Environment.NewLine);
			}
			string nl = Environment.NewLine;
			// The doubled braces reach the generated String.Format, which wraps the GUID in braces
			// to give HKEY_CLASSES_ROOT\CLSID\{guid}; VB strings take a single backslash, while
			// the C# form doubles it once for this source and once more for the generated source.
			if (isVB)
				return "#Region \"" + RegistrationRegion + "\"" + nl +
					"<System.Runtime.InteropServices.ComRegisterFunction(), System.Runtime.InteropServices.ComVisible(False)> _" + nl +
					"Public Shared Sub RegisterFunction(ByVal registerType As Type)" + nl +
					"Dim regKey As String = String.Format(\"HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}\", registerType.GUID)" + nl +
					register + "End Sub" + nl + nl +
					"<System.Runtime.InteropServices.ComUnregisterFunction(), System.Runtime.InteropServices.ComVisible(False)> _" + nl +
					"Public Shared Sub UnregisterFunction(ByVal registerType As Type)" + nl +
					"Dim regKey As String = String.Format(\"HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}\", registerType.GUID)" + nl +
					unregister + "End Sub" + nl +
					"#End Region" + nl;
			// The header written here is the exact text ReadRegistration searches for.
			return "#region " + RegistrationRegion + nl +
				"[System.Runtime.InteropServices.ComRegisterFunction()]" + nl +
				"[System.Runtime.InteropServices.ComVisible(false)]" + nl +
				"static void RegisterFunction(System.Type registerType)" + nl + "{" + nl +
				"string regKey = string.Format(\"HKEY_CLASSES_ROOT\\\\CLSID\\\\{{{0}}}\", registerType.GUID);" + nl +
				register + "}" + nl + nl +
				"[System.Runtime.InteropServices.ComUnregisterFunction()]" + nl +
				"[System.Runtime.InteropServices.ComVisible(false)]" + nl +
				"static void UnregisterFunction(System.Type registerType)" + nl + "{" + nl +
				"string regKey = string.Format(\"HKEY_CLASSES_ROOT\\\\CLSID\\\\{{{0}}}\", registerType.GUID);" + nl +
				unregister + "}" + nl +
				"#endregion" + nl;
		}
		#endregion
	}
}
