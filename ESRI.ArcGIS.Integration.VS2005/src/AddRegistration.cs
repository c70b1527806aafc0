/*
 * Moves between the code-model text of COM classes and the ComponentCategoryPicker.
 * ReadRegistration finds the registration code and parses its Register and SetValue lines back
 * into category IDs and custom properties. The list box switches the picker between classes,
 * copying the picker's checked items back into the class it leaves. WriteRegistration deletes the
 * old code, loads each class into the picker and has the picker write new code. The project's COM
 * interop setting is written only when the user changes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>
	/// The component category registration dialog. For each eligible COM class it reads the
	/// class's existing registration code (categories, custom properties, code version and the
	/// range to replace), lets the user pick categories with the ComponentCategoryPicker, and on
	/// OK replaces the registration code of each class. The package keeps one instance for the
	/// session, so every DoRegistration rebuilds the state.
	/// </summary>
	internal class AddRegistration : Form
	{
		/// <summary>
		/// Captures the CATIDs utility class name from a line such as X.Register(regKey);
		/// Unregister lines do not match, because the case-sensitive .Register needs an upper-case
		/// R right after the dot.
		/// </summary>
		private static readonly Regex RegisterCall = new Regex(@"(\w+)\.Register\(regKey\)");
		/// <summary>
		/// Captures the name and value of a custom property line as RegistrationCode writes it; the
		/// unanchored match also finds it behind the Microsoft.Win32 prefix, and both parts may
		/// hold only word characters.
		/// </summary>
		private static readonly Regex PropertyCall = new Regex("Registry\\.SetValue\\(regKey, \"(\\w+)\", \"(\\w+)\"\\)");

		private ListBox lstClasses;
		private ComponentCategoryPicker picker;
		private CheckBox chkRegisterCOM;
		private Button btnOK;
		private Button btnCancel;
		private Project m_project;
		/// <summary>
		/// The project's COM interop setting as read, so WriteRegistration can tell whether the
		/// user changed it.
		/// </summary>
		private CheckState m_comState;
		/// <summary>
		/// The class whose categories the picker shows now; its edits are saved back before the
		/// picker shows another.
		/// </summary>
		private CodeClassCategory m_shown;
		private readonly List<CodeClassCategory> m_classes = new List<CodeClassCategory>();

		public AddRegistration()
		{
			lstClasses = new ListBox();
			picker = new ComponentCategoryPicker();
			chkRegisterCOM = new CheckBox();
			btnOK = new Button();
			btnCancel = new Button();
			Panel bottom = new Panel();

			lstClasses.Dock = DockStyle.Left;
			lstClasses.Width = 220;
			lstClasses.IntegralHeight = false;
			lstClasses.DisplayMember = "DisplayName";
			lstClasses.SelectedIndexChanged += new EventHandler(lstClasses_SelectedIndexChanged);
			picker.Dock = DockStyle.Fill;
			bottom.Dock = DockStyle.Bottom;
			bottom.Height = 36;
			chkRegisterCOM.Text = "Register for COM interop";
			chkRegisterCOM.Location = new Point(8, 8);
			chkRegisterCOM.Size = new Size(220, 20);
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnOK.Location = new Point(bottom.Width - 160, 6);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnCancel.Location = new Point(bottom.Width - 80, 6);
			bottom.Controls.Add(chkRegisterCOM);
			bottom.Controls.Add(btnOK);
			bottom.Controls.Add(btnCancel);
			// The picker is added first, so its Fill docking takes only the space the bottom panel
			// and the list leave.
			this.Controls.Add(picker);
			this.Controls.Add(lstClasses);
			this.Controls.Add(bottom);
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.ClientSize = new Size(620, 400);
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Component Category Registration";
		}

		/// <summary>The registration reads and writes the classes through their code model; it keeps no DTE.</summary>
		internal DTE IDE
		{
			set { }
		}

		/// <summary>
		/// Reads the registration of the classes and, after the dialog (when showDialog) is closed
		/// with OK, writes it.
		/// </summary>
		public void DoRegistration(DTE ide, ArrayList eligibleClasses, bool showDialog)
		{
			// The form is reused, so the state of the previous run is reset before the classes are
			// read.
			m_classes.Clear();
			m_shown = null;
			lstClasses.Items.Clear();
			picker.Clear();
			foreach (CodeClass cclass in eligibleClasses)
			{
				CodeClassCategory classCategory = ReadRegistration(cclass, picker);
				m_classes.Add(classCategory);
				lstClasses.Items.Add(classCategory);
			}
			if (m_classes.Count == 0)
				return;

			// The project comes from the first class; the COM interop check box reads and writes
			// that project only.
			m_project = m_classes[0].CodeClass.ProjectItem.ContainingProject;
			// The check box is shown only for class library projects, and WriteRegistration
			// ignores it while hidden.
			chkRegisterCOM.Visible = DTEProperties.ProjectOutputType(m_project) == VSLangProj.prjOutputType.prjOutputTypeLibrary;
			m_comState = DTEProperties.GetRegisterForCOMInterop(m_project);
			chkRegisterCOM.CheckState = m_comState;
			// Selecting the first class raises SelectedIndexChanged, which loads its categories
			// into the picker before the dialog shows or the code is written.
			lstClasses.SelectedIndex = 0;

			// Without the dialog, the categories read from the code are written back as they are,
			// which rewrites each class's registration in the region form.
			if (showDialog && ShowDialog() != DialogResult.OK)
				return;
			WriteRegistration();
		}

		/// <summary>
		/// Wraps the class and fills in what its registration code holds: the package's region
		/// (VS2005, replaced as a whole) or COM registration functions of its own (Custom, replaced
		/// after a warning).
		/// </summary>
		internal static CodeClassCategory ReadRegistration(CodeClass cclass, ComponentCategoryPicker picker)
		{
			CodeClassCategory classCategory = new CodeClassCategory(cclass);
			classCategory.CheckedCategories = new StringCollection();
			// VB and C# differ in region syntax and comment sign, so the language picks the header
			// and the region delimiters.
			bool isVB = cclass.Language == CodeModelLanguageConstants.vsCMLanguageVB;
			EditPoint classStart = cclass.StartPoint.CreateEditPoint();
			string classText = classStart.GetText(cclass.EndPoint);
			string header = isVB ? "#Region \"" + ComponentCategoryPicker.RegistrationRegion + "\"" : "#region " + ComponentCategoryPicker.RegistrationRegion;

			string codeText = null;
			// The header is searched for in the class's own text, so a region elsewhere in the
			// file is not found.
			int index = classText.IndexOf(header);
			if (index > -1)
			{
				EditPoint regionStart = classStart.CreateEditPoint();
				// The edit point starts on the class's first line and moves down by the number of
				// newlines before the header. Example: a header after three newlines lands on the
				// fourth line of the class.
				regionStart.LineDown(CountLines(classText, index));
				regionStart.StartOfLine();
				TextPoint regionEnd = IDEWorker.SelectEntireRegion(regionStart, isVB ? "#Region" : "#region",
					isVB ? "#End Region" : "#endregion", isVB ? "'" : "//", cclass.EndPoint);
				// A region with no matching end falls through to the search for registration
				// functions.
				if (regionEnd != null)
				{
					classCategory.CodeVersion = IntegrationVersion.VS2005;
					classCategory.ReplaceStartPoint = regionStart;
					classCategory.ReplaceEndPoint = regionEnd;
					codeText = regionStart.GetText(regionEnd);
				}
			}
			if (codeText == null)
			{
				// The text of all register and unregister functions is joined, and appending to
				// the null string starts from empty; CodeVersion stays None when the class has no
				// such function.
				foreach (CodeFunction func in RegistrationFunctions(cclass))
				{
					classCategory.CodeVersion = IntegrationVersion.Custom;
					classCategory.CodeDeletionWarning = true;
					codeText += func.StartPoint.CreateEditPoint().GetText(func.EndPoint);
				}
			}
			// With no registration code, the class is returned with no categories and no replace
			// range.
			if (codeText == null)
				return classCategory;

			// catID carries the last recognized category down the lines, so each property line
			// joins the Register line above it; a property line before any known Register line is
			// dropped.
			string catID = null;
			foreach (string line in codeText.Split('\n'))
			{
				Match call = RegisterCall.Match(line);
				Match prop = PropertyCall.Match(line);
				if (call.Success)
				{
					CompCategory cat = picker.CategoryByUtilityClass(call.Groups[1].Value);
					// IDs take the braced upper-case form the picker uses as keys; an unknown
					// utility class gives null.
					catID = cat == null ? null : cat.GUID.ToString("B").ToUpperInvariant();
					if (catID != null && !classCategory.CheckedCategories.Contains(catID))
						classCategory.CheckedCategories.Add(catID);
				}
				else if (prop.Success && catID != null)
				{
					// Values are written as a bool's text, True or False, so a case-insensitive
					// compare with True restores the bool.
					classCategory.SetCustomProperty(catID, prop.Groups[1].Value, string.Equals(prop.Groups[2].Value, "True", StringComparison.OrdinalIgnoreCase));
				}
			}
			return classCategory;
		}

		/// <summary>
		/// The count of newlines before index is the zero-based line of that position within text.
		/// </summary>
		private static int CountLines(string text, int index)
		{
			int lines = 0;
			for (int i = 0; i < index; i++)
				if (text[i] == '\n')
					lines++;
			return lines;
		}

		/// <summary>The class's functions marked ComRegisterFunction or ComUnregisterFunction.</summary>
		private static List<CodeFunction> RegistrationFunctions(CodeClass cclass)
		{
			List<CodeFunction> functions = new List<CodeFunction>();
			foreach (CodeElement member in cclass.Members)
			{
				CodeFunction func = member as CodeFunction;
				if (func == null)
					continue;
				foreach (CodeAttribute attribute in func.Attributes)
				{
					// Names are matched by their end, so short and qualified attribute names, with
					// or without the Attribute suffix, are all found.
					if (attribute.Name.EndsWith("ComRegisterFunction") || attribute.Name.EndsWith("ComRegisterFunctionAttribute")
						|| attribute.Name.EndsWith("ComUnregisterFunction") || attribute.Name.EndsWith("ComUnregisterFunctionAttribute"))
					{
						functions.Add(func);
						break;
					}
				}
			}
			return functions;
		}

		private void lstClasses_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The outgoing class takes the picker's checked items first, since the picker keeps
			// them only in its list.
			KeepShownCategories();
			m_shown = lstClasses.SelectedItem as CodeClassCategory;
			if (m_shown != null)
				picker.Select(m_shown, m_shown.CheckedCategories);
		}

		private void KeepShownCategories()
		{
			if (m_shown != null)
				m_shown.CheckedCategories = picker.CheckedCategories;
		}

		/// <summary>Replaces the registration code of every class with the checked categories.</summary>
		private void WriteRegistration()
		{
			// The class still shown has not been saved by a selection change, so its checked items
			// are taken here.
			KeepShownCategories();
			foreach (CodeClassCategory classCategory in m_classes)
			{
				// Declining the warning skips the class entirely and leaves its code as it was.
				if (classCategory.CodeDeletionWarning && MessageBox.Show(string.Format(
					"The COM registration functions of {0} will be replaced.", classCategory.DisplayName),
					PackageUtility.PackageName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
					continue;

				// Old code goes before new code is inserted; for a VS2005 class the whole region
				// range read earlier is deleted.
				if (classCategory.CodeVersion == IntegrationVersion.VS2005)
					classCategory.ReplaceStartPoint.CreateEditPoint().Delete(classCategory.ReplaceEndPoint);
				else if (classCategory.CodeVersion == IntegrationVersion.Custom)
					foreach (CodeFunction func in RegistrationFunctions(classCategory.CodeClass))
						classCategory.CodeClass.RemoveMember(func);

				// OutputCode reads the picker's checked items and the current class's custom
				// properties, so each class is loaded into the picker first; with no checked
				// category the old code is removed and nothing replaces it.
				picker.Select(classCategory, classCategory.CheckedCategories);
				picker.OutputCode(classCategory.CodeClass);
			}
			// Indeterminate leaves the project as it is, and an unchanged state writes nothing.
			if (chkRegisterCOM.Visible && chkRegisterCOM.CheckState != CheckState.Indeterminate && chkRegisterCOM.CheckState != m_comState)
				DTEProperties.RegisterForCOMInterop(m_project, chkRegisterCOM.Checked);
		}
	}
}
