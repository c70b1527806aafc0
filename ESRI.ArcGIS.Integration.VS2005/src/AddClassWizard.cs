/*
 * Runs a three-page modal wizard that collects a base component, its component categories and
 * optional interfaces, then generates code for them into a class. PrepareWizard builds the product
 * filter and a CustomizationHelper once per form instance and shows the dialog. Selection changes
 * cascade from the product combo to the group combo, the base list, and then the description,
 * category picker, required-interface help menu and optional-interface lists. The left-hand labels
 * act as tab headers: each page's Tag holds its label, and Previous/Next go through choice_Click
 * so the highlight and buttons stay in step. After the dialog closes, AddClass reads the same
 * controls and asks ClassConstructor to implement the merged interface list in the given
 * CodeClass.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using EnvDTE;

namespace ESRI.ArcGIS.Integration.VS2005
{
	public class AddClassWizard : Form
	{
		/// <summary>
		/// Set only through the IDE property and passed to every help call; null until a caller
		/// sets it.
		/// </summary>
		private DTE _ide;

		/// <summary>
		/// Created on the first PrepareWizard call and reused on later calls, so the
		/// installed-product scan runs once per form instance; the selection handlers rely on it
		/// already existing.
		/// </summary>
		private CustomizationHelper m_custHelper;


		#region Windows Form Stuff
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitPage;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.PictureBox picLogo;
		private System.Windows.Forms.SplitContainer splitMain;
		private System.Windows.Forms.Label choice3;
		private System.Windows.Forms.Label choice2;
		private System.Windows.Forms.Label choice1;
		private System.Windows.Forms.SplitContainer splitContent;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnFinish;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnPrevious;
		#endregion Windows Form Stuff
		#region Customization tabPage
		private System.Windows.Forms.SplitContainer splitBase;
		private System.Windows.Forms.Label lblGroup;
		private System.Windows.Forms.ComboBox cboProduct;
		private System.Windows.Forms.ComboBox cboGroup;
		private System.Windows.Forms.Label lblBaseComp;
		private System.Windows.Forms.ListBox lstBases;
		#endregion Customization tabPage

		#region Base Description tabPage2
		private System.Windows.Forms.GroupBox grpBaseName;
		private System.Windows.Forms.Label lblBaseDesc;
		#endregion Base Description

		#region Optional Interface tabPage3
		private System.Windows.Forms.Label lblAvailOpts;
		private System.Windows.Forms.Button btnDelInterface;
		private System.Windows.Forms.Button btnAddInterface;
		private System.Windows.Forms.Label lblSelOpt;
		private System.Windows.Forms.ListBox lstOptInterfaces;
		private System.Windows.Forms.ListBox lstInterfaces;
		#endregion Optional Interface
		private System.Windows.Forms.ToolTip toolTipChoice;
		private System.Windows.Forms.ImageList imageIcon;
		private System.Windows.Forms.Label lblDesc;
		/// <summary>
		/// Filled with the chosen base's categories on each base change; AddClass later has it
		/// write the checked categories into the generated class.
		/// </summary>
		private ComponentCategoryPicker componentCategoryPicker1;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.LinkLabel lnkAPIHelp;
		/// <summary>
		/// Rebuilt with the current base's required interface names; clicking an item opens IDE
		/// help using the item text as keyword.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip mnuRequiredAPI;
		/// <summary>
		/// Shared by both optional-interface lists; its Opening handler lets it show only over a
		/// selected item.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip mnuOptionalAPI;
		private System.Windows.Forms.ToolStripMenuItem seeHelpToolStripMenuItem;

		public AddClassWizard()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Each page points to its header label so choice_Click can find the page for a clicked
			// label, and Previous/Next can find the label for a page.
			tabPage1.Tag = choice1;
			tabPage2.Tag = choice2;
			tabPage3.Tag = choice3;

		}

		#region Public Methods

		/// <summary>
		/// Returns the modal result: OK comes from Finish and Cancel from Cancel, through the
		/// buttons' DialogResult settings.
		/// </summary>
		public DialogResult PrepareWizard()
		{
			
			if (m_custHelper == null)
			{
				// Only show the installed product on the user's machine.
				StringCollection items = new StringCollection();
				// Unknown is skipped here because selectedProduct uses it to stand for the "All"
				// entry.
				foreach (ArcGISProduct item in Enum.GetValues(typeof(ArcGISProduct)))
				{
					if (!item.Equals(ArcGISProduct.Unknown))
						if (InstallConfiguration.ArcGISSDKInstalled(item))
							items.Add(item.ToString());
				}
				// The installed names are parsed back into enum values so the helper receives only
				// installed products; with two products installed this array has length 2.
				ArcGISProduct[] products = new ArcGISProduct[items.Count];
				for (int i=0; i < products.Length; i++)
				{
					products[i] = (ArcGISProduct)Enum.Parse(typeof(ArcGISProduct), items[i]);
				}

				m_custHelper = new CustomizationHelper(products);

				// "All" is inserted only after the helper is built, so it never reaches the helper
				// and always sits at index 0.
				items.Insert(0, "All");
				// Update the combobox
				cboProduct.DataSource = items;
				cboProduct.SelectedIndex = 0;
				// Called directly so the group and base lists are filled for "All" without
				// depending on whether the assignment above raised a change event.
				cboProduct_SelectedIndexChanged(null, new EventArgs());
			}
			return this.ShowDialog();
		}

		/// <summary>
		/// Needs a selected base, because SelectedItem is dereferenced. Every entry in the
		/// selected-optional list is appended after the required interfaces, not just the
		/// highlighted ones. The assemblies are derived from that full list. Returns false without
		/// writing categories when ClassConstructor reports failure.
		/// </summary>
		public bool AddClass(CodeClass scratchClass)
		{
			selectedProduct(cboProduct);
			string baseComponentLabel = lstBases.SelectedItem.ToString();
			CustomizationBase baseComponent = m_custHelper.GetCustomization(baseComponentLabel);
			StringCollection itfColl = new StringCollection();

			// Acquire base interfaces from base customization, then tack on the optional interfaces.
			itfColl.AddRange(baseComponent.RequiredInterfaces);
			// An empty selected list means only the base's required interfaces are implemented.
			if (lstOptInterfaces.Items.Count > 0)
			{
				String[] items = new string[lstOptInterfaces.Items.Count];
				lstOptInterfaces.Items.CopyTo(items, 0);
				itfColl.AddRange(items);
			}
			String[] assemblyList = baseComponent.Assemblies(itfColl);

			ClassConstructor ctor = new ClassConstructor();
			ctor.CheckCOMAttribute = false;
			ctor.Language = scratchClass.Language;
			if (ctor.ImplementInterfaces(scratchClass, assemblyList, itfColl))
			{
				componentCategoryPicker1.OutputCode(scratchClass);
				return true;
			}
			return false;
		}
		/// <summary>
		/// "All" maps to Unknown; other text is parsed case-insensitively, and text that matches no
		/// enum name makes Enum.Parse throw.
		/// </summary>
		private ArcGISProduct selectedProduct(ComboBox productbox)
		{
			string product = productbox.SelectedItem.ToString();
			if (product.Equals("All"))
				return ArcGISProduct.Unknown;
			else
				return (ArcGISProduct)Enum.Parse(typeof(ArcGISProduct), product,true);
		}
		#endregion Public Methods

		#region Private Methods
		/// <summary>
		/// Resets everything that depends on a base selection. Clearing lstBases below raises its
		/// SelectedIndexChanged, which calls this method again with index -1; that second pass
		/// skips the assignment, so it does not recurse further.
		/// </summary>
		private void cleanup()
		{
			lstInterfaces.Items.Clear();
			lstOptInterfaces.Items.Clear();
			// The Tag holds the default group-box title, set in the designer and replaced with the
			// localized text in Load.
			grpBaseName.Text = grpBaseName.Tag.ToString();
			lblBaseDesc.Text = string.Empty;
			componentCategoryPicker1.Clear();
			if (lstBases.SelectedIndex != -1)
				lstBases.SelectedIndex = -1;

			// A disabled group combo means the product has no groups, so its stale selection is
			// dropped too.
			if (!cboGroup.Enabled)
				cboGroup.SelectedIndex = -1;

			lnkAPIHelp.Visible = false;
			// The base selection was cleared above, so this always turns Finish off.
			btnFinish.Enabled = lstBases.SelectedIndex > -1;
		}
		#endregion Private Methods

		#region Private Control Events
		/// <summary>
		/// Updates customization group comboobx selection
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cboProduct_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Resetting the group index first, when a group was selected, runs
			// cboGroup_SelectedIndexChanged with -1 and empties the base list before the new
			// groups load.
			ArcGISProduct product = selectedProduct(cboProduct);
			string[] items = m_custHelper.Groups(product);

			cboGroup.SuspendLayout();
			cboGroup.SelectedIndex = -1;
			// The group combo and base list are usable only when the product has at least one
			// group; a null or empty result leaves both disabled.
			cboGroup.Enabled = lstBases.Enabled = items != null && items.Length > 0;
			if (cboGroup.Enabled)
			{
				cboGroup.DataSource = items;
				// Activate the selection change event
				cboGroup.SelectedIndex = 0;
			}
			cboGroup.ResumeLayout();
		}
		/// <summary>
		/// Updates Base components listbox based on user selection
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cboGroup_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index -1 comes from the product handler's reset or an empty group source.
			if (cboGroup.SelectedIndex == -1)
			{
				lstBases.DataSource = null;
				return;
			}
			string groupName = cboGroup.SelectedItem.ToString();
			ArcGISProduct product = selectedProduct(cboProduct);
			StringCollection coll = m_custHelper.Bases(product, groupName);
			lstBases.SuspendLayout();
			// Bases are sorted before binding, and the first one is selected so the base handler
			// runs; for bases {"B","A"} the list shows A, B with A selected.
			if (coll.Count > 0)
			{
				ArrayList items = new ArrayList(coll.Count);
				items.AddRange(coll);
				items.Sort();
				lstBases.DataSource = items;
				lstBases.SelectedIndex = 0;
			}
			else
				lstBases.DataSource = null;

			lstBases.ResumeLayout();
		}
		
		/// <summary>
		/// Refreshes the description, categories, help menu and optional lists for the chosen base.
		/// Any exception is caught and written to the trace under "lstBases", not rethrown, so the
		/// form stays open.
		/// </summary>
		private void lstBases_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Retrieve the selected customization component instance to be used.
			try
			{
				if (lstBases.SelectedIndex == -1)
				{
					cleanup();
					return;
				}
				string groupName = cboGroup.SelectedItem.ToString();

				ArcGISProduct product = selectedProduct(cboProduct);
				string baseComponentLabel = lstBases.SelectedItem.ToString();

				CustomizationBase baseComponent = m_custHelper.GetCustomization(baseComponentLabel);
				// A label the helper does not resolve is treated like no selection.
				if (baseComponent == null)
				{
					cleanup();
					return;
				}
				grpBaseName.Text = baseComponent.Name;
				lblBaseDesc.Text = baseComponent.Description;

				if (!baseComponent.ApplicableProduct(product))
					System.Diagnostics.Trace.WriteLine("Something is wrong!");
				
				string[] catColl = baseComponent.ComponentCategories(product);
				StringCollection collection = new StringCollection();
				// A null or empty category array becomes an empty collection, so the picker always
				// receives a collection.
				if (catColl != null &&  catColl.Length > 0)
				{
					collection.AddRange(catColl);
				}
				CodeClassCategory aCategory = new CodeClassCategory(null);
				componentCategoryPicker1.Select(aCategory, collection);
				
				string[] reqAPIcoll = baseComponent.RequiredInterfaces;
				// The link shows only when the base has required interfaces, and the menu is
				// rebuilt each time so it never keeps names from a previous base.
				lnkAPIHelp.Visible = reqAPIcoll != null && reqAPIcoll.Length > 0;
				if (lnkAPIHelp.Visible)
				{
					mnuRequiredAPI.Items.Clear();
					foreach (string api in reqAPIcoll)
						mnuRequiredAPI.Items.Add(api);
				}

				// Handle the optional interfaces listbox
				string[] optionalInterfaces = baseComponent.OptionalInterfaces;
				// Both lists are cleared even when the new base has no optional interfaces, so
				// choices made for a previous base never carry over.
				lstInterfaces.Items.Clear();
				lstOptInterfaces.Items.Clear();
				if(optionalInterfaces != null && optionalInterfaces.Length>0)
				{
					// The add and remove buttons are not enabled here; they follow each list's
					// selection handler.
					lstInterfaces.Enabled =  lstOptInterfaces.Enabled = true;
					foreach(string optionalInterface in optionalInterfaces)
						lstInterfaces.Items.Add(optionalInterface);
				}
				else
					lstInterfaces.Enabled = lstOptInterfaces.Enabled = btnAddInterface.Enabled
						= btnDelInterface.Enabled = false;
				
				
				
				// Enable the finish button only when a valid base component selected
				btnFinish.Enabled = lstBases.SelectedIndex > -1;
			}
			catch(Exception exp)
			{
				System.Diagnostics.Trace.WriteLine(exp.Message, "lstBases");
			}
		}

		/// <summary>
		/// The highlighted items are copied to an array first, because removing them from the list
		/// changes SelectedItems while it is being read. Double-clicking the list also calls this,
		/// and both lists are Sorted, so moved names land in order.
		/// </summary>
		private void btnAddInterface_Click(object sender, EventArgs e)
		{
			String[] items = new string[lstInterfaces.SelectedItems.Count];
			lstInterfaces.SelectedItems.CopyTo(items, 0);
			lstOptInterfaces.Items.AddRange(items);
			// Remove the item added
			foreach (string item in items)
				lstInterfaces.Items.Remove(item);
		}

		/// <summary>
		/// Mirror of btnAddInterface_Click: moves highlighted selected interfaces back to the
		/// available list; also wired to double-click.
		/// </summary>
		private void btnDelInterface_Click(object sender, EventArgs e)
		{
			string[] items = new string[lstOptInterfaces.SelectedItems.Count];
			lstOptInterfaces.SelectedItems.CopyTo(items, 0);
			lstInterfaces.Items.AddRange(items);
			// Remove the item added
			foreach (string item in items)
				lstOptInterfaces.Items.Remove(item);
		}

		private void lstInterfaces_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Enabled while at least one available interface is highlighted.
			btnAddInterface.Enabled = lstInterfaces.SelectedIndex > -1;
		}

		private void lstOptInterfaces_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Enabled while at least one selected interface is highlighted.
			btnDelInterface.Enabled = lstOptInterfaces.SelectedIndex > -1;
		}
		/// <summary>
		/// A custom implementation of a tabcontrol header
		/// </summary>
		/// <param name="sender">a Label</param>
		/// <param name="e"></param>
		private void choice_Click(object sender, EventArgs e)
		{
			// Cast the sender label to Label; this is the label you clicked.
			Label chosenLabel = (Label)sender;

			// Enable the tab where this label is the tag. 
			foreach (TabPage t in tabControl1.TabPages)
			{
				// BackColor records which header is current: ActiveBorder marks the shown page and
				// ControlLight the others. Only a non-current label switches pages; clicking the
				// current one just refreshes the buttons.
				if (t.Tag == chosenLabel && chosenLabel.BackColor == SystemColors.ControlLight)
				{
					Label oldLabel = tabControl1.SelectedTab.Tag as Label;
					oldLabel.BackColor = SystemColors.ControlLight;
					// A fresh copy of the form font removes any hover underline from the old
					// header.
					oldLabel.Font = this.TopLevelControl.Font.Clone() as Font; 

					// Highlight the label representing the tab selected
					chosenLabel.BackColor = SystemColors.ActiveBorder;
					chosenLabel.Font = this.TopLevelControl.Font.Clone() as Font;

					tabControl1.SelectedTab = t; // tabpage switching.
				}
			}
			// Disable the prev and next if the selectedindex is 0 and tabcount-1 respectively.
			btnPrevious.Enabled = tabControl1.SelectedIndex > 0;
			// With three pages, index 0 enables only Next and index 2 enables only Previous.
			btnNext.Enabled = tabControl1.SelectedIndex < tabControl1.TabCount-1;
		}

		private void choice_MouseEnter(object sender, EventArgs e)
		{
			Label chosenLabel = (Label)sender;
			// Only non-current headers get the hover underline; the current one keeps its font.
			if (chosenLabel.BackColor == SystemColors.ControlLight)
				chosenLabel.Font = new Font(this.TopLevelControl.Font, FontStyle.Underline);
		}

		private void choice_MouseLeave(object sender, EventArgs e)
		{
			Label chosenLabel = (Label)sender;
			// Restores the plain form font that choice_MouseEnter replaced.
			if (chosenLabel.BackColor == SystemColors.ControlLight)
				chosenLabel.Font = this.TopLevelControl.Font.Clone() as Font; 
		}

		private void btnPrevious_Click(object sender, EventArgs e)
		{
			// Goes through choice_Click with the neighbouring page's label; on the first page the
			// index is -1 and nothing happens.
			int indx = tabControl1.SelectedIndex - 1;
			if (indx >= 0)
			{
				Label chosenLabel = tabControl1.TabPages[indx].Tag as Label;
				choice_Click(chosenLabel, new EventArgs());
			}
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			// Past the last page the index equals TabCount and nothing happens.
			int indx = tabControl1.SelectedIndex + 1;
			if (indx < tabControl1.TabCount)
			{
				Label chosenLabel = tabControl1.TabPages[indx].Tag as Label;
				choice_Click(chosenLabel, new EventArgs());
			}
		}
		private bool SpecialResourceIcon
		{
			get
			{
				// True only when this configuration value equals the literal below; a missing
				// value gives false. Load uses it to decide whether to attach picIcon_DoubleClick.
				string srType = PackageUtility.ConfigurationProperty("Doc");
				if (srType != null && srType.Equals("What's up?"))
					return true;

				return false;
			}
		}
		
		private void picIcon_DoubleClick(object sender, EventArgs e)
		{
			// Make sure the CTRL key is down
			if (ModifierKeys == Keys.Control)
				picLogo.Image = picLogo.ErrorImage;
		}
		#endregion Control Events

		#region Form events
		internal DTE IDE
		{
			// Write-only; it must be set before any help action, since every help call passes the
			// stored value.
			set { _ide = value; }
		}
		#region ESRI Developer Help
		private void btnHelp_Click(object sender, EventArgs e)
		{
			// Opens one fixed topic in the IDE help viewer.
			IDEWorker.ShowVSHelp(_ide, "ms-help://ESRI.EDNv9.2/NET/f7dfe478-7632-4467-9c3f-f4a31395ec47.htm");
		}
		#endregion ESRI Developer Help

		private void AddClassWizard_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			btnHelp_Click(null,null);
			// Marking the request handled stops the default Windows Forms help processing for F1.
			hlpevent.Handled = true;
		}

		private void AddClassWizard_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			btnHelp_Click(null, null);
			// Cancelling stops the form from entering its help-cursor mode after the title-bar
			// button is clicked.
			e.Cancel = true;
		}

		private void AddClassWizard_Load(object sender, System.EventArgs e)
		{
			// Setup UI according to locale
			Text = ArcGISIntegration.GetResourceString("AddClassWizardTitle");	// AddClassWizard title
			// The designer texts are replaced with localized resource strings.
			lblTitle.Text = ArcGISIntegration.GetResourceString("AddClassWizardTopic");
			lblDesc.Text = ArcGISIntegration.GetResourceString("AddClassWizardDesc");	// AddClassWizard description
			choice1.Text = ArcGISIntegration.GetResourceString("TabBaseImplementation");	// This is for the tabpage choice
			choice2.Text = ArcGISIntegration.GetResourceString("TabComponentCategory");	// tabpage choice
			choice3.Text = ArcGISIntegration.GetResourceString("TabOptionalInterfaces");	// tabpage choice
			// tabpage Base Implementation
			lblGroup.Text = ArcGISIntegration.GetResourceString("LabelCustomization");	// Label
			lblBaseComp.Text = ArcGISIntegration.GetResourceString("LabelBaseComponent");
			grpBaseName.Text = ArcGISIntegration.GetResourceString("LabelBaseDescTitle");	// This is the groupbox title
			// Saves the localized default title so cleanup can restore it.
			grpBaseName.Tag = grpBaseName.Text;
			lblBaseDesc.Text = String.Empty;
			// tabpage Optional API
			lblAvailOpts.Text = ArcGISIntegration.GetResourceString("LabelAvailableOptionalInterfaces");
			lblSelOpt.Text = ArcGISIntegration.GetResourceString("LabelSelectedOptionalInterfaces");
			btnAddInterface.Text = ArcGISIntegration.GetResourceString("ButtonSelect");
			btnDelInterface.Text = ArcGISIntegration.GetResourceString("ButtonRemove");
			//	bottom buttons
			btnFinish.Text = ArcGISIntegration.GetResourceString("ButtonFinish");
			btnCancel.Text = ArcGISIntegration.GetResourceString("ButtonCancel");
			btnPrevious.Text = ArcGISIntegration.GetResourceString("ButtonPrevious");
			btnNext.Text = ArcGISIntegration.GetResourceString("ButtonNext");
			lnkAPIHelp.Text = "("+ArcGISIntegration.GetResourceString("ButtonHelp")+")";
			seeHelpToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("AddClassWizardAPIHelp");

			// Setup Tooltips for each tab choice!
			toolTipChoice.SetToolTip(choice3, ArcGISIntegration.GetResourceString("AddClassWizardOptionInterfaces"));
			toolTipChoice.SetToolTip(choice1, ArcGISIntegration.GetResourceString("AddClassWizardBaseClass"));
			toolTipChoice.SetToolTip(choice2, ArcGISIntegration.GetResourceString("AddClassWizardCompCat"));

			// If index 0 was already selected, this raises no change event, so the base list is
			// forced below.
			cboProduct.SelectedIndex = 0; // First time or triggered the event again if first item is selected
			// Setting -1 then 0 makes the base handler run even when index 0 was already selected:
			// first a reset through cleanup, then a full refresh.
			if (lstBases.SelectedIndex == 0)
				lstBases.SelectedIndex = -1; // have to fire the event to clean up
			lstBases.SelectedIndex = 0;
			
			if (SpecialResourceIcon)
				picLogo.DoubleClick += new EventHandler(picIcon_DoubleClick);

			// The help link and menu item are disabled when no help file is available.
			seeHelpToolStripMenuItem.Enabled = lnkAPIHelp.Enabled = IDEWorker.IsHelpFileAvailable;
			
		}
		#endregion Form events

		private void lnkAPIHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Only a left click opens the menu, placed at the link's right edge.
			if (e.Button == MouseButtons.Left)
				mnuRequiredAPI.Show(lnkAPIHelp, lnkAPIHelp.Width, 0);
		}

		private void contextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// The clicked item's text, an interface name, is the help keyword.
			IDEWorker.ShowVSHelpByKeyword(_ide, e.ClickedItem.Text);
		}

		private void seeHelpToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The Tag holds the interface name stored by mnuOptionalAPI_Opening.
			IDEWorker.ShowVSHelpByKeyword(_ide, seeHelpToolStripMenuItem.Tag.ToString());
		}

		private void mnuOptionalAPI_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// SourceControl is whichever optional list was right-clicked.
			ListBox optAPIListBox = (ListBox)mnuOptionalAPI.SourceControl;
			int selIndx = optAPIListBox.IndexFromPoint(optAPIListBox.PointToClient(Control.MousePosition));
			// IndexFromPoint returns -1 off any item, which is never selected, so the menu is
			// cancelled there and over unselected items.
			e.Cancel = !optAPIListBox.SelectedIndices.Contains(selIndx);
			if (!e.Cancel)
				seeHelpToolStripMenuItem.Tag = optAPIListBox.Items[selIndx];
		}

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposing the container releases the tooltip, image list and context menus created
			// with it.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion Dispose

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddClassWizard));
			this.splitPage = new System.Windows.Forms.SplitContainer();
			this.lblDesc = new System.Windows.Forms.Label();
			this.lblTitle = new System.Windows.Forms.Label();
			this.picLogo = new System.Windows.Forms.PictureBox();
			this.splitMain = new System.Windows.Forms.SplitContainer();
			this.choice3 = new System.Windows.Forms.Label();
			this.choice2 = new System.Windows.Forms.Label();
			this.choice1 = new System.Windows.Forms.Label();
			this.splitContent = new System.Windows.Forms.SplitContainer();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.splitBase = new System.Windows.Forms.SplitContainer();
			this.lstBases = new System.Windows.Forms.ListBox();
			this.lblBaseComp = new System.Windows.Forms.Label();
			this.cboProduct = new System.Windows.Forms.ComboBox();
			this.cboGroup = new System.Windows.Forms.ComboBox();
			this.lblGroup = new System.Windows.Forms.Label();
			this.grpBaseName = new System.Windows.Forms.GroupBox();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.lblBaseDesc = new System.Windows.Forms.Label();
			this.lnkAPIHelp = new System.Windows.Forms.LinkLabel();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.componentCategoryPicker1 = new ESRI.ArcGIS.Integration.VS2005.ComponentCategoryPicker();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.lblAvailOpts = new System.Windows.Forms.Label();
			this.btnDelInterface = new System.Windows.Forms.Button();
			this.btnAddInterface = new System.Windows.Forms.Button();
			this.lblSelOpt = new System.Windows.Forms.Label();
			this.lstOptInterfaces = new System.Windows.Forms.ListBox();
			this.mnuOptionalAPI = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.seeHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lstInterfaces = new System.Windows.Forms.ListBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnFinish = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnPrevious = new System.Windows.Forms.Button();
			this.toolTipChoice = new System.Windows.Forms.ToolTip(this.components);
			this.imageIcon = new System.Windows.Forms.ImageList(this.components);
			this.mnuRequiredAPI = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.splitPage.Panel1.SuspendLayout();
			this.splitPage.Panel2.SuspendLayout();
			this.splitPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
			this.splitMain.Panel1.SuspendLayout();
			this.splitMain.Panel2.SuspendLayout();
			this.splitMain.SuspendLayout();
			this.splitContent.Panel1.SuspendLayout();
			this.splitContent.Panel2.SuspendLayout();
			this.splitContent.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.splitBase.Panel1.SuspendLayout();
			this.splitBase.Panel2.SuspendLayout();
			this.splitBase.SuspendLayout();
			this.grpBaseName.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.mnuOptionalAPI.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitPage
			// 
			this.splitPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitPage.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitPage.IsSplitterFixed = true;
			this.splitPage.Location = new System.Drawing.Point(0, 0);
			this.splitPage.Name = "splitPage";
			this.splitPage.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitPage.Panel1
			// 
			this.splitPage.Panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.splitPage.Panel1.Controls.Add(this.lblDesc);
			this.splitPage.Panel1.Controls.Add(this.lblTitle);
			this.splitPage.Panel1.Controls.Add(this.picLogo);
			// 
			// splitPage.Panel2
			// 
			this.splitPage.Panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.splitPage.Panel2.Controls.Add(this.splitMain);
			this.splitPage.Size = new System.Drawing.Size(566, 371);
			this.splitPage.SplitterDistance = 65;
			this.splitPage.SplitterWidth = 1;
			this.splitPage.TabIndex = 3;
			// 
			// lblDesc
			// 
			this.lblDesc.AutoSize = true;
			this.lblDesc.Location = new System.Drawing.Point(156, 32);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new System.Drawing.Size(235, 13);
			this.lblDesc.TabIndex = 2;
			this.lblDesc.Text = "Customizing ArcGIS with ArcObjects component";
			// 
			// lblTitle
			// 
			this.lblTitle.AutoSize = true;
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTitle.Location = new System.Drawing.Point(116, 11);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(259, 17);
			this.lblTitle.TabIndex = 1;
			this.lblTitle.Text = "Welcome to the ArcGIS Class Wizard";
			// 
			// picLogo
			// 
			this.picLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.picLogo.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picLogo.ErrorImage")));
			this.picLogo.Image = ((System.Drawing.Image)(resources.GetObject("picLogo.Image")));
			this.picLogo.Location = new System.Drawing.Point(13, 3);
			this.picLogo.Name = "picLogo";
			this.picLogo.Size = new System.Drawing.Size(97, 59);
			this.picLogo.TabIndex = 0;
			this.picLogo.TabStop = false;
			// 
			// splitMain
			// 
			this.splitMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitMain.IsSplitterFixed = true;
			this.splitMain.Location = new System.Drawing.Point(0, 0);
			this.splitMain.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.splitMain.Name = "splitMain";
			// 
			// splitMain.Panel1
			// 
			this.splitMain.Panel1.BackColor = System.Drawing.SystemColors.ControlLight;
			this.splitMain.Panel1.Controls.Add(this.choice3);
			this.splitMain.Panel1.Controls.Add(this.choice2);
			this.splitMain.Panel1.Controls.Add(this.choice1);
			this.splitMain.Panel1.Padding = new System.Windows.Forms.Padding(10, 8, 4, 0);
			// 
			// splitMain.Panel2
			// 
			this.splitMain.Panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.splitMain.Panel2.Controls.Add(this.splitContent);
			this.splitMain.Size = new System.Drawing.Size(566, 305);
			this.splitMain.SplitterDistance = 147;
			this.splitMain.SplitterWidth = 2;
			this.splitMain.TabIndex = 0;
			// 
			// choice3
			// 
			this.choice3.AutoSize = true;
			this.choice3.Dock = System.Windows.Forms.DockStyle.Top;
			this.choice3.Location = new System.Drawing.Point(10, 52);
			this.choice3.MinimumSize = new System.Drawing.Size(0, 22);
			this.choice3.Name = "choice3";
			this.choice3.Size = new System.Drawing.Size(100, 22);
			this.choice3.TabIndex = 6;
			this.choice3.Tag = "";
			this.choice3.Text = "Optional Interfaces";
			this.choice3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTipChoice.SetToolTip(this.choice3, "Selects the optional interfaces to be implemented for your class.");
			this.choice3.MouseLeave += new System.EventHandler(this.choice_MouseLeave);
			this.choice3.Click += new System.EventHandler(this.choice_Click);
			this.choice3.MouseEnter += new System.EventHandler(this.choice_MouseEnter);
			// 
			// choice2
			// 
			this.choice2.AutoSize = true;
			this.choice2.Dock = System.Windows.Forms.DockStyle.Top;
			this.choice2.Location = new System.Drawing.Point(10, 30);
			this.choice2.MinimumSize = new System.Drawing.Size(0, 22);
			this.choice2.Name = "choice2";
			this.choice2.Size = new System.Drawing.Size(110, 22);
			this.choice2.TabIndex = 5;
			this.choice2.Text = "Component Category";
			this.choice2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTipChoice.SetToolTip(this.choice2, "Register your class into the applicable component categories");
			this.choice2.MouseLeave += new System.EventHandler(this.choice_MouseLeave);
			this.choice2.Click += new System.EventHandler(this.choice_Click);
			this.choice2.MouseEnter += new System.EventHandler(this.choice_MouseEnter);
			// 
			// choice1
			// 
			this.choice1.AutoSize = true;
			this.choice1.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.choice1.Dock = System.Windows.Forms.DockStyle.Top;
			this.choice1.Location = new System.Drawing.Point(10, 8);
			this.choice1.MinimumSize = new System.Drawing.Size(0, 22);
			this.choice1.Name = "choice1";
			this.choice1.Size = new System.Drawing.Size(107, 22);
			this.choice1.TabIndex = 4;
			this.choice1.Text = "Base Implementation";
			this.choice1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTipChoice.SetToolTip(this.choice1, "Selects the base ArcObjects component to be implemented");
			this.choice1.MouseLeave += new System.EventHandler(this.choice_MouseLeave);
			this.choice1.Click += new System.EventHandler(this.choice_Click);
			this.choice1.MouseEnter += new System.EventHandler(this.choice_MouseEnter);
			// 
			// splitContent
			// 
			this.splitContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContent.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContent.IsSplitterFixed = true;
			this.splitContent.Location = new System.Drawing.Point(0, 0);
			this.splitContent.Name = "splitContent";
			this.splitContent.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContent.Panel1
			// 
			this.splitContent.Panel1.BackColor = System.Drawing.SystemColors.Control;
			this.splitContent.Panel1.Controls.Add(this.tabControl1);
			// 
			// splitContent.Panel2
			// 
			this.splitContent.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.splitContent.Panel2.Controls.Add(this.btnCancel);
			this.splitContent.Panel2.Controls.Add(this.btnFinish);
			this.splitContent.Panel2.Controls.Add(this.btnNext);
			this.splitContent.Panel2.Controls.Add(this.btnPrevious);
			this.splitContent.Panel2MinSize = 40;
			this.splitContent.Size = new System.Drawing.Size(417, 305);
			this.splitContent.SplitterDistance = 263;
			this.splitContent.SplitterWidth = 2;
			this.splitContent.TabIndex = 0;
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl1.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Location = new System.Drawing.Point(3, -21);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(414, 285);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.splitBase);
			this.tabPage1.Location = new System.Drawing.Point(4, 25);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(406, 256);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Tag = "";
			this.tabPage1.Text = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// splitBase
			// 
			this.splitBase.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitBase.Location = new System.Drawing.Point(0, 0);
			this.splitBase.Name = "splitBase";
			this.splitBase.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitBase.Panel1
			// 
			this.splitBase.Panel1.Controls.Add(this.lstBases);
			this.splitBase.Panel1.Controls.Add(this.lblBaseComp);
			this.splitBase.Panel1.Controls.Add(this.cboProduct);
			this.splitBase.Panel1.Controls.Add(this.cboGroup);
			this.splitBase.Panel1.Controls.Add(this.lblGroup);
			// 
			// splitBase.Panel2
			// 
			this.splitBase.Panel2.Controls.Add(this.grpBaseName);
			this.splitBase.Panel2.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
			this.splitBase.Panel2MinSize = 35;
			this.splitBase.Size = new System.Drawing.Size(406, 256);
			this.splitBase.SplitterDistance = 187;
			this.splitBase.SplitterWidth = 2;
			this.splitBase.TabIndex = 0;
			// 
			// lstBases
			// 
			this.lstBases.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lstBases.BackColor = System.Drawing.SystemColors.Window;
			this.lstBases.FormattingEnabled = true;
			this.lstBases.IntegralHeight = false;
			this.lstBases.Location = new System.Drawing.Point(3, 73);
			this.lstBases.Name = "lstBases";
			this.lstBases.Size = new System.Drawing.Size(400, 114);
			this.lstBases.TabIndex = 22;
			this.lstBases.SelectedIndexChanged += new System.EventHandler(this.lstBases_SelectedIndexChanged);
			// 
			// lblBaseComp
			// 
			this.lblBaseComp.Location = new System.Drawing.Point(0, 53);
			this.lblBaseComp.Name = "lblBaseComp";
			this.lblBaseComp.Size = new System.Drawing.Size(235, 17);
			this.lblBaseComp.TabIndex = 21;
			this.lblBaseComp.Text = "Base Component:";
			// 
			// cboProduct
			// 
			this.cboProduct.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboProduct.FormattingEnabled = true;
			this.cboProduct.Location = new System.Drawing.Point(3, 23);
			this.cboProduct.Name = "cboProduct";
			this.cboProduct.Size = new System.Drawing.Size(128, 21);
			this.cboProduct.TabIndex = 20;
			this.cboProduct.SelectedIndexChanged += new System.EventHandler(this.cboProduct_SelectedIndexChanged);
			// 
			// cboGroup
			// 
			this.cboGroup.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cboGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboGroup.FormattingEnabled = true;
			this.cboGroup.Location = new System.Drawing.Point(138, 23);
			this.cboGroup.Name = "cboGroup";
			this.cboGroup.Size = new System.Drawing.Size(265, 21);
			this.cboGroup.TabIndex = 19;
			this.cboGroup.SelectedIndexChanged += new System.EventHandler(this.cboGroup_SelectedIndexChanged);
			// 
			// lblGroup
			// 
			this.lblGroup.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblGroup.Location = new System.Drawing.Point(0, 0);
			this.lblGroup.Name = "lblGroup";
			this.lblGroup.Size = new System.Drawing.Size(406, 20);
			this.lblGroup.TabIndex = 18;
			this.lblGroup.Text = "Customization Group:";
			// 
			// grpBaseName
			// 
			this.grpBaseName.Controls.Add(this.flowLayoutPanel1);
			this.grpBaseName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grpBaseName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.grpBaseName.Location = new System.Drawing.Point(0, 0);
			this.grpBaseName.Name = "grpBaseName";
			this.grpBaseName.Size = new System.Drawing.Size(406, 65);
			this.grpBaseName.TabIndex = 3;
			this.grpBaseName.TabStop = false;
			this.grpBaseName.Tag = "Description";
			this.grpBaseName.Text = "Description";
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Controls.Add(this.lblBaseDesc);
			this.flowLayoutPanel1.Controls.Add(this.lnkAPIHelp);
			this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 17);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(400, 45);
			this.flowLayoutPanel1.TabIndex = 7;
			// 
			// lblBaseDesc
			// 
			this.lblBaseDesc.AutoEllipsis = true;
			this.lblBaseDesc.AutoSize = true;
			this.lblBaseDesc.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblBaseDesc.Location = new System.Drawing.Point(3, 0);
			this.lblBaseDesc.Name = "lblBaseDesc";
			this.lblBaseDesc.Size = new System.Drawing.Size(0, 13);
			this.lblBaseDesc.TabIndex = 1;
			// 
			// lnkAPIHelp
			// 
			this.lnkAPIHelp.AutoSize = true;
			this.lnkAPIHelp.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lnkAPIHelp.Location = new System.Drawing.Point(9, 0);
			this.lnkAPIHelp.Name = "lnkAPIHelp";
			this.lnkAPIHelp.Size = new System.Drawing.Size(36, 13);
			this.lnkAPIHelp.TabIndex = 1;
			this.lnkAPIHelp.TabStop = true;
			this.lnkAPIHelp.Text = "(Help)";
			this.lnkAPIHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAPIHelp_LinkClicked);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.componentCategoryPicker1);
			this.tabPage2.Location = new System.Drawing.Point(4, 25);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(415, 209);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// componentCategoryPicker1
			// 
			this.componentCategoryPicker1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.componentCategoryPicker1.Location = new System.Drawing.Point(3, 3);
			this.componentCategoryPicker1.Name = "componentCategoryPicker1";
			this.componentCategoryPicker1.Size = new System.Drawing.Size(409, 203);
			this.componentCategoryPicker1.TabIndex = 0;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.lblAvailOpts);
			this.tabPage3.Controls.Add(this.btnDelInterface);
			this.tabPage3.Controls.Add(this.btnAddInterface);
			this.tabPage3.Controls.Add(this.lblSelOpt);
			this.tabPage3.Controls.Add(this.lstOptInterfaces);
			this.tabPage3.Controls.Add(this.lstInterfaces);
			this.tabPage3.Location = new System.Drawing.Point(4, 25);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage3.Size = new System.Drawing.Size(415, 209);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// lblAvailOpts
			// 
			this.lblAvailOpts.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblAvailOpts.Location = new System.Drawing.Point(3, 3);
			this.lblAvailOpts.Name = "lblAvailOpts";
			this.lblAvailOpts.Size = new System.Drawing.Size(323, 24);
			this.lblAvailOpts.TabIndex = 20;
			this.lblAvailOpts.Text = "Available optional interfaces:";
			// 
			// btnDelInterface
			// 
			this.btnDelInterface.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDelInterface.Enabled = false;
			this.btnDelInterface.Location = new System.Drawing.Point(332, 122);
			this.btnDelInterface.Name = "btnDelInterface";
			this.btnDelInterface.Size = new System.Drawing.Size(75, 24);
			this.btnDelInterface.TabIndex = 19;
			this.btnDelInterface.Text = "-";
			this.btnDelInterface.Click += new System.EventHandler(this.btnDelInterface_Click);
			// 
			// btnAddInterface
			// 
			this.btnAddInterface.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAddInterface.Enabled = false;
			this.btnAddInterface.Location = new System.Drawing.Point(332, 26);
			this.btnAddInterface.Name = "btnAddInterface";
			this.btnAddInterface.Size = new System.Drawing.Size(75, 24);
			this.btnAddInterface.TabIndex = 18;
			this.btnAddInterface.Text = "+";
			this.btnAddInterface.Click += new System.EventHandler(this.btnAddInterface_Click);
			// 
			// lblSelOpt
			// 
			this.lblSelOpt.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblSelOpt.Location = new System.Drawing.Point(3, 100);
			this.lblSelOpt.Name = "lblSelOpt";
			this.lblSelOpt.Size = new System.Drawing.Size(185, 19);
			this.lblSelOpt.TabIndex = 17;
			this.lblSelOpt.Text = "Selected interfaces:";
			// 
			// lstOptInterfaces
			// 
			this.lstOptInterfaces.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lstOptInterfaces.ContextMenuStrip = this.mnuOptionalAPI;
			this.lstOptInterfaces.FormattingEnabled = true;
			this.lstOptInterfaces.IntegralHeight = false;
			this.lstOptInterfaces.Location = new System.Drawing.Point(3, 122);
			this.lstOptInterfaces.Name = "lstOptInterfaces";
			this.lstOptInterfaces.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstOptInterfaces.Size = new System.Drawing.Size(323, 77);
			this.lstOptInterfaces.Sorted = true;
			this.lstOptInterfaces.TabIndex = 16;
			this.lstOptInterfaces.DoubleClick += new System.EventHandler(this.btnDelInterface_Click);
			this.lstOptInterfaces.SelectedIndexChanged += new System.EventHandler(this.lstOptInterfaces_SelectedIndexChanged);
			// 
			// mnuOptionalAPI
			// 
			this.mnuOptionalAPI.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.seeHelpToolStripMenuItem});
			this.mnuOptionalAPI.Name = "mnuOptionalAPI";
			this.mnuOptionalAPI.ShowImageMargin = false;
			this.mnuOptionalAPI.ShowItemToolTips = false;
			this.mnuOptionalAPI.Size = new System.Drawing.Size(115, 26);
			this.mnuOptionalAPI.Opening += new System.ComponentModel.CancelEventHandler(this.mnuOptionalAPI_Opening);
			// 
			// seeHelpToolStripMenuItem
			// 
			this.seeHelpToolStripMenuItem.Name = "seeHelpToolStripMenuItem";
			this.seeHelpToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
			this.seeHelpToolStripMenuItem.Text = "See Help...";
			this.seeHelpToolStripMenuItem.Click += new System.EventHandler(this.seeHelpToolStripMenuItem_Click);
			// 
			// lstInterfaces
			// 
			this.lstInterfaces.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lstInterfaces.ContextMenuStrip = this.mnuOptionalAPI;
			this.lstInterfaces.FormattingEnabled = true;
			this.lstInterfaces.IntegralHeight = false;
			this.lstInterfaces.Location = new System.Drawing.Point(3, 27);
			this.lstInterfaces.Name = "lstInterfaces";
			this.lstInterfaces.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstInterfaces.Size = new System.Drawing.Size(323, 70);
			this.lstInterfaces.Sorted = true;
			this.lstInterfaces.TabIndex = 15;
			this.lstInterfaces.DoubleClick += new System.EventHandler(this.btnAddInterface_Click);
			this.lstInterfaces.SelectedIndexChanged += new System.EventHandler(this.lstInterfaces_SelectedIndexChanged);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(342, 8);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(68, 22);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnFinish
			// 
			this.btnFinish.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnFinish.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnFinish.Location = new System.Drawing.Point(268, 8);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new System.Drawing.Size(68, 22);
			this.btnFinish.TabIndex = 2;
			this.btnFinish.Text = "Finish";
			this.btnFinish.UseVisualStyleBackColor = true;
			// 
			// btnNext
			// 
			this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNext.Location = new System.Drawing.Point(194, 8);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(68, 22);
			this.btnNext.TabIndex = 1;
			this.btnNext.Text = "Next >";
			this.btnNext.UseVisualStyleBackColor = true;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnPrevious
			// 
			this.btnPrevious.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPrevious.Enabled = false;
			this.btnPrevious.Location = new System.Drawing.Point(114, 8);
			this.btnPrevious.Name = "btnPrevious";
			this.btnPrevious.Size = new System.Drawing.Size(74, 22);
			this.btnPrevious.TabIndex = 0;
			this.btnPrevious.Text = "< Previous";
			this.btnPrevious.UseVisualStyleBackColor = true;
			this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
			// 
			// imageIcon
			// 
			this.imageIcon.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageIcon.ImageStream")));
			this.imageIcon.TransparentColor = System.Drawing.Color.Transparent;
			this.imageIcon.Images.SetKeyName(0, "pandaeyesbunny.jpg");
			this.imageIcon.Images.SetKeyName(1, "esri_globe_logo.jpg");
			// 
			// mnuRequiredAPI
			// 
			this.mnuRequiredAPI.Name = "contextMenuStrip1";
			this.mnuRequiredAPI.ShowImageMargin = false;
			this.mnuRequiredAPI.Size = new System.Drawing.Size(128, 26);
			this.mnuRequiredAPI.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip1_ItemClicked);
			// 
			// AddClassWizard
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(566, 371);
			this.Controls.Add(this.splitPage);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddClassWizard";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ArcGIS Class Wizard";
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.AddClassWizard_HelpButtonClicked);
			this.Load += new System.EventHandler(this.AddClassWizard_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.AddClassWizard_HelpRequested);
			this.splitPage.Panel1.ResumeLayout(false);
			this.splitPage.Panel1.PerformLayout();
			this.splitPage.Panel2.ResumeLayout(false);
			this.splitPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
			this.splitMain.Panel1.ResumeLayout(false);
			this.splitMain.Panel1.PerformLayout();
			this.splitMain.Panel2.ResumeLayout(false);
			this.splitMain.ResumeLayout(false);
			this.splitContent.Panel1.ResumeLayout(false);
			this.splitContent.Panel2.ResumeLayout(false);
			this.splitContent.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.splitBase.Panel1.ResumeLayout(false);
			this.splitBase.Panel2.ResumeLayout(false);
			this.splitBase.ResumeLayout(false);
			this.grpBaseName.ResumeLayout(false);
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.mnuOptionalAPI.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
