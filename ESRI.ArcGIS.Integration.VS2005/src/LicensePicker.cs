/*
 * A Windows Forms user control that reads a license XML file from the SDK package folder and lets
 * the user tick products in a checked list box and extensions in a checkable list view.
 * FillLicenseInfo must run first: it builds the product items and one shared ListViewItem per
 * extension key, and it resets all state. Ticking a product shows its extensions, and unticking
 * hides those no other ticked product still lists. The two ItemCheck handlers move products
 * between Checked and Indeterminate so that a product stays Checked only while it lists every
 * ticked extension. SelectedProducts, SelectedExtensions and ShutDownAppWithLicFail expose the
 * result.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace ESRI.ArcGIS.Integration.VS2005
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal sealed class LicensePicker : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// One entry in the product list: the display name, the raw code attribute from the XML,
		/// and the extension keys listed under that product.
		/// </summary>
		private class ProductInfo
		{
			private string _name;
			private string _prodCode;
			private StringCollection _extKeys;

			public ProductInfo(string name, string prodCode, StringCollection extKeys)
			{
				this._name = name;
				this._prodCode = prodCode;
				this._extKeys = extKeys;
			}

			public string Name
			{
				get{return _name;}
			}

			public StringCollection ExtensionKeys
			{
				get{return _extKeys;}
			}

			public string Code
			{
				get{return _prodCode;}
			}
		}

		/// <summary>
		/// Full path of licenseinfo.xml under PackageUtility.SDKPackageXMLDir, set once in the
		/// constructor.
		/// </summary>
		private readonly string C_LICXMLFILE ;
		/// <summary>
		/// Extension key to its single ListViewItem, shared by every product that lists the key. An
		/// item keeps its Checked state while it is removed from lvwExts, so it reappears ticked.
		/// </summary>
		private Hashtable m_extItems;
		/// <summary>
		/// Holds one entry for each ticked product that lists a key, so duplicates are expected. An
		/// extension is hidden only when its last entry is removed.
		/// </summary>
		private StringCollection m_extAddTags;
		private System.Windows.Forms.Panel pnlProduct;
		private System.Windows.Forms.CheckedListBox clbProducts;
		private System.Windows.Forms.Label lblProducts;
		private System.Windows.Forms.CheckBox chkShutDown;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel pnlExtensions;
		private System.Windows.Forms.Label lblExtensions;
		private System.Windows.Forms.ContextMenu ctxCheck;
		private System.Windows.Forms.MenuItem mnuSel;
		private System.Windows.Forms.MenuItem mnuClear;
		private System.Windows.Forms.ListView lvwExts;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.ComponentModel.Container components = null;

		public LicensePicker()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            string sdkXMLDir = PackageUtility.SDKPackageXMLDir;

            C_LICXMLFILE = Path.Combine(sdkXMLDir, "licenseinfo.xml");
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only designer components are disposed here. The two collections are cleared on every
			// call.
			if( disposing && components != null )
			{
				components.Dispose();
            }

			if (m_extItems != null)
			{
				m_extItems.Clear();
				m_extItems = null;
			}

			if(m_extAddTags != null)
			{
				m_extAddTags.Clear();
				m_extAddTags = null;
			}
			
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlProduct = new System.Windows.Forms.Panel();
			this.clbProducts = new System.Windows.Forms.CheckedListBox();
			this.ctxCheck = new System.Windows.Forms.ContextMenu();
			this.mnuSel = new System.Windows.Forms.MenuItem();
			this.mnuClear = new System.Windows.Forms.MenuItem();
			this.lblProducts = new System.Windows.Forms.Label();
			this.chkShutDown = new System.Windows.Forms.CheckBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.pnlExtensions = new System.Windows.Forms.Panel();
			this.lvwExts = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.lblExtensions = new System.Windows.Forms.Label();
			this.pnlProduct.SuspendLayout();
			this.pnlExtensions.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlProduct
			// 
			this.pnlProduct.Controls.Add(this.clbProducts);
			this.pnlProduct.Controls.Add(this.lblProducts);
			this.pnlProduct.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnlProduct.Location = new System.Drawing.Point(5, 0);
			this.pnlProduct.Name = "pnlProduct";
			this.pnlProduct.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
			this.pnlProduct.Size = new System.Drawing.Size(171, 116);
			this.pnlProduct.TabIndex = 15;
			// 
			// clbProducts
			// 
			this.clbProducts.ContextMenu = this.ctxCheck;
			this.clbProducts.Dock = System.Windows.Forms.DockStyle.Fill;
			this.clbProducts.HorizontalScrollbar = true;
			this.clbProducts.IntegralHeight = false;
			this.clbProducts.Location = new System.Drawing.Point(0, 24);
			this.clbProducts.Name = "clbProducts";
			this.clbProducts.Size = new System.Drawing.Size(171, 87);
			this.clbProducts.TabIndex = 6;
			this.clbProducts.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbProducts_ItemCheck);
			// 
			// ctxCheck
			// 
			this.ctxCheck.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuSel,
            this.mnuClear});
			this.ctxCheck.Popup += new System.EventHandler(this.ctxCheck_Popup);
			// 
			// mnuSel
			// 
			this.mnuSel.Index = 0;
			this.mnuSel.Text = "Select All";
			this.mnuSel.Click += new System.EventHandler(this.mnuSel_Click);
			// 
			// mnuClear
			// 
			this.mnuClear.Index = 1;
			this.mnuClear.Text = "Clear All";
			this.mnuClear.Click += new System.EventHandler(this.mnuClear_Click);
			// 
			// lblProducts
			// 
			this.lblProducts.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblProducts.Location = new System.Drawing.Point(0, 5);
			this.lblProducts.Name = "lblProducts";
			this.lblProducts.Size = new System.Drawing.Size(171, 19);
			this.lblProducts.TabIndex = 1;
			this.lblProducts.Text = "Products:";
			// 
			// chkShutDown
			// 
			this.chkShutDown.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.chkShutDown.Enabled = false;
			this.chkShutDown.Location = new System.Drawing.Point(5, 116);
			this.chkShutDown.Name = "chkShutDown";
			this.chkShutDown.Size = new System.Drawing.Size(403, 40);
			this.chkShutDown.TabIndex = 14;
			this.chkShutDown.Text = "Shut down this application if any selected license(s) is not available.";
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(176, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(5, 116);
			this.splitter1.TabIndex = 16;
			this.splitter1.TabStop = false;
			// 
			// pnlExtensions
			// 
			this.pnlExtensions.Controls.Add(this.lvwExts);
			this.pnlExtensions.Controls.Add(this.lblExtensions);
			this.pnlExtensions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlExtensions.Location = new System.Drawing.Point(181, 0);
			this.pnlExtensions.Name = "pnlExtensions";
			this.pnlExtensions.Padding = new System.Windows.Forms.Padding(0, 5, 5, 5);
			this.pnlExtensions.Size = new System.Drawing.Size(227, 116);
			this.pnlExtensions.TabIndex = 17;
			// 
			// lvwExts
			// 
			this.lvwExts.CheckBoxes = true;
			this.lvwExts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.lvwExts.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwExts.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvwExts.Location = new System.Drawing.Point(0, 24);
			this.lvwExts.MultiSelect = false;
			this.lvwExts.Name = "lvwExts";
			this.lvwExts.Size = new System.Drawing.Size(222, 87);
			this.lvwExts.TabIndex = 2;
			this.lvwExts.UseCompatibleStateImageBehavior = false;
			this.lvwExts.View = System.Windows.Forms.View.Details;
			this.lvwExts.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lvwExts_ItemCheck);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Extensions";
			this.columnHeader1.Width = 209;
			// 
			// lblExtensions
			// 
			this.lblExtensions.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblExtensions.Location = new System.Drawing.Point(0, 5);
			this.lblExtensions.Name = "lblExtensions";
			this.lblExtensions.Size = new System.Drawing.Size(222, 19);
			this.lblExtensions.TabIndex = 0;
			this.lblExtensions.Text = "Extensions:";
			// 
			// LicensePicker
			// 
			this.Controls.Add(this.pnlExtensions);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.pnlProduct);
			this.Controls.Add(this.chkShutDown);
			this.Name = "LicensePicker";
			this.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
			this.Size = new System.Drawing.Size(408, 156);
			this.Load += new System.EventHandler(this.LicensePicker_Load);
			this.pnlProduct.ResumeLayout(false);
			this.pnlExtensions.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// ItemCheck fires before the state changes, so CheckedIndices still reflects the old state
		/// here. Setting another product to Indeterminate re-enters this handler and returns at
		/// once. Setting an Indeterminate product to Checked also re-enters and is skipped by the
		/// early returns.
		/// </summary>
		private void clbProducts_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			//Ignore the indeterminate state
			if (e.NewValue == CheckState.Indeterminate)
				return;
			//Ignore indeterminate->checked update
			if (e.CurrentValue == CheckState.Indeterminate && e.NewValue == CheckState.Checked)
				return;

			//Check/Uncheck related extensions
			ProductInfo prodInfo = (ProductInfo)clbProducts.Items[e.Index];
			// A key with no entry in m_extItems belongs to a product whose platform was not
			// allowed for extensions. Such a key is skipped.
			StringCollection extKeys = prodInfo.ExtensionKeys;
			bool checkVal = false;
			bool unCheckVal = false;
			foreach (string extKey in extKeys)
			{
				if (m_extItems.ContainsKey(extKey))
				{
					ListViewItem item = (ListViewItem)m_extItems[extKey];

					if (e.NewValue !=CheckState.Unchecked)
					{
						//Display it when necessary
						if (item.ListView == null)
						{
							// Re-showing an item that was hidden while still ticked sets checkVal.
							// Other Checked products then get re-tested below against the ticked
							// extensions.
							lvwExts.Items.Add(item);
							if (checkVal == false)
								checkVal = item.Checked;
						}

						//Add it to the list
						m_extAddTags.Add(extKey);
					}
					else
					{
						//Remove it from the list
						m_extAddTags.Remove(extKey);

						//Remove it when necessary
						if (!m_extAddTags.Contains(extKey))
						{
							// unCheckVal records that a ticked extension was hidden. That may let
							// Indeterminate products return to Checked below.
							item.Remove();

							if (unCheckVal == false)
								unCheckVal = item.Checked;
						}
					}
				}
			}

			//Check or indeterminate related products
			if (e.NewValue == CheckState.Checked && lvwExts.CheckedIndices.Count > 0)
			{
				//Mark itself and checked product items to indeterminate, if applicable
				for (int i = 0; i < clbProducts.Items.Count; i++)
				{
					// Each product is tested against every ticked extension. The product being
					// checked is always tested. Other Checked products are tested only when a
					// ticked extension just reappeared. Example: A lists {X,Y}, B lists {X}, and Y
					// is ticked. Checking B finds Y missing, so B becomes Indeterminate instead.
					StringCollection checkedExtKeys = null;
					if (i == e.Index)
					{
						checkedExtKeys = extKeys;
					}
					else
					{
						if (checkVal == false || this.clbProducts.GetItemCheckState(i) != CheckState.Checked)
							continue;
						checkedExtKeys = ((ProductInfo)clbProducts.Items[i]).ExtensionKeys;
					}

					foreach (ListViewItem li in lvwExts.CheckedItems)
					{
						string checkedTag = li.Tag.ToString();
						if (!checkedExtKeys.Contains(checkedTag))
						{
							if (i == e.Index)
								e.NewValue = CheckState.Indeterminate;
							else
								clbProducts.SetItemCheckState(i, CheckState.Indeterminate);
							break;
						}
					}

				}
			}
			else if (unCheckVal == true)
			{
				//Check products
				StringCollection checkedTags = new StringCollection();
				// Hidden items are not in CheckedItems, so only the extensions still shown take
				// part in this test.
				foreach (ListViewItem li in lvwExts.CheckedItems)
				{
					checkedTags.Add(li.Tag.ToString());
				}

				for (int i = 0; i < clbProducts.Items.Count; i++)
				{
					// An Indeterminate product is promoted to Checked when it lists every
					// extension that is still ticked. With no ticked extension left, each
					// Indeterminate product qualifies.
					if (i != e.Index && this.clbProducts.GetItemCheckState(i) == CheckState.Indeterminate)
					{
						bool exAvail = true;
						StringCollection exKeys = ((ProductInfo)clbProducts.Items[i]).ExtensionKeys;
						foreach (string extKey in checkedTags)
						{
							if(!exKeys.Contains(extKey))
							{
								exAvail = false;
								break;
							}
						}

						// Enabling the shut-down box relies on CheckedIndices, which counts
						// Indeterminate items too. When a product is unticked, that product is
						// still counted here, so "> 1" means another product remains.
						if (exAvail)
							clbProducts.SetItemCheckState(i, CheckState.Checked);
					}
				}
			
			}

			//Chkbox status
			if (e.NewValue == CheckState.Unchecked)
			{
                //A product item
                chkShutDown.Enabled = clbProducts.CheckedIndices.Count > 1;
			}
			else
            {
                //A product item
                chkShutDown.Enabled = true;
			}
		}

		/// <summary>
		/// The item's Tag holds its extension key. Ticking an extension demotes each Checked
		/// product that does not list it. Unticking an extension promotes each Indeterminate
		/// product that lists all the remaining ticked extensions.
		/// </summary>
		private void lvwExts_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
            ListViewItem item = lvwExts.Items[e.Index];
			string code = item.Tag.ToString();
			
			//Check/Uncheck related products
			if (e.NewValue == CheckState.Checked)
			{
				//Present any product item supporting the extension for accurate license loading
				
				ArrayList shouldCheckedOnes = new ArrayList();
				// CheckedIndices also returns Indeterminate items, so only fully Checked products
				// are tested.
				foreach (int iIndex in clbProducts.CheckedIndices)
				{
					if (this.clbProducts.GetItemCheckState(iIndex) == CheckState.Checked)
					{
						//Mark the error
						ProductInfo prodInfo = (ProductInfo)clbProducts.Items[iIndex];
						if (!prodInfo.ExtensionKeys.Contains(code))
						{
							shouldCheckedOnes.Add(iIndex);
						}
					}
				}

				//Set it
				foreach (int i in shouldCheckedOnes)
				{
					// The indexes are gathered first, then their states are changed, so
					// CheckedIndices is not altered while it is being enumerated.
					clbProducts.SetItemCheckState(i, CheckState.Indeterminate);
				}
			}
			else
			{
				//Get all the checked items
				StringCollection stillCheckedTags = new StringCollection();

				//Check others items				
				foreach (DictionaryEntry de in m_extItems)
				{
					ListViewItem item1 = (ListViewItem)de.Value;
					// The item being unticked still reads as Checked during ItemCheck, so it is
					// excluded by its index. Hidden items are excluded because their ListView is
					// null.
					if (item1.ListView != null &&  item1.Index != e.Index && item1.Checked)
					{
						//Check items
						stillCheckedTags.Add(de.Key.ToString());	
					}
				}
				
				ArrayList shouldCheckedOnes = new ArrayList();
				foreach (int i in clbProducts.CheckedIndices)
				{
					// Inside CheckedIndices, any state other than Checked is Indeterminate.
					// Example: A lists {X}, and ticked X and Y made A Indeterminate. Unticking Y
					// leaves {X}, so A returns to Checked.
					if (this.clbProducts.GetItemCheckState(i) != CheckState.Checked)
					{
						ProductInfo prodInfo = (ProductInfo)clbProducts.Items[i];
						StringCollection extKeys = prodInfo.ExtensionKeys;

						bool exAvail = true;
						foreach (string extKey in stillCheckedTags)
						{
							if(!extKeys.Contains(extKey))
							{
								exAvail = false;
								break;
							}
						}

						if (exAvail)
							shouldCheckedOnes.Add(i);
					}
				}

				foreach (int i in shouldCheckedOnes)
				{
					clbProducts.SetItemCheckState(i, CheckState.Checked);
				}
			}
		}

		/// <summary>
		/// Replaces the designer's fixed texts with strings from the resource table.
		/// </summary>
		private void LicensePicker_Load(object sender, System.EventArgs e)
		{
			lblProducts.Text = ArcGISIntegration.GetResourceString("LabelLicenseProducts");
			lblExtensions.Text = ArcGISIntegration.GetResourceString("LabelLicenseExtensions");
			this.chkShutDown.Text = ArcGISIntegration.GetResourceString("LabelLicenseShutdown");

			this.mnuClear.Text = ArcGISIntegration.GetResourceString("MenuClearAll");
			this.mnuSel.Text = ArcGISIntegration.GetResourceString("MenuSelectAll");
		}
				
		/// <summary>
		/// Initialize and display the available license info
		/// </summary>
		/// <param name="prods">Supported platform(s)</param>
		/// <param name="prodExts">Supported platform(s) for the extensions</param>
		public void FillLicenseInfo(ArcGISProduct[] prods, ArcGISProduct[] prodExts)
		{
			//Initialize
			m_extItems = new Hashtable();
			// State from an earlier fill is dropped, so a second call starts from empty lists.
			m_extAddTags = new StringCollection();

			lvwExts.Items.Clear();
			clbProducts.DataSource = null;
			clbProducts.Items.Clear();

			//Supported products
			StringCollection platfSupported;
			// A null or empty list means every platform. Unknown is handled the same way inside
			// the list.
			if (prods == null || prods.Length == 0)
			{
				prods = new ArcGISProduct[] {ArcGISProduct.Unknown};
			}

			platfSupported = new StringCollection();
			foreach (ArcGISProduct prod in prods)
			{
				if (prod == ArcGISProduct.Unknown)
				{
					// Unknown replaces whatever was collected with every ArcGISProduct name except
					// Unknown. Because Unknown is never kept, products that ParseProductCode
					// cannot map are always skipped.
					platfSupported.Clear();
					//To save time
					platfSupported.AddRange(Enum.GetNames(typeof(ArcGISProduct)));
					platfSupported.Remove(ArcGISProduct.Unknown.ToString());
					break;
				}
				platfSupported.Add(prod.ToString());
			}

			//Supported products' extensions
			StringCollection extSupportedPlatf = new StringCollection();
			// Extension platforms are narrowed to those in platfSupported. Unknown copies the
			// whole platfSupported list.
			foreach (ArcGISProduct prod in prodExts)
			{
				if (prod == ArcGISProduct.Unknown)
				{
					extSupportedPlatf.Clear();
					//To save time
					string[] ss = new string[platfSupported.Count];
					platfSupported.CopyTo(ss, 0);
					extSupportedPlatf.AddRange(ss);
					break;
				}

				if (platfSupported.Contains(prod.ToString()))
				{
					extSupportedPlatf.Add(prod.ToString());
				}
			}

			//Load info from the license file
			if (!File.Exists(this.C_LICXMLFILE))
			{
				// Without the license file the whole control is disabled and both lists stay
				// empty.
				this.Enabled = false;
				return;
			}
			else
			{
				this.Enabled = true;
			}

			XmlDocument doc = new XmlDocument();
			doc.Load(this.C_LICXMLFILE);

			//1. Product
			XmlNodeList nodes = doc.SelectNodes("//Product");
			foreach (XmlNode node in nodes)
			{
				// Each Product element must carry "code" and "name" attributes. Each Extension
				// element below it must carry "code" and "name".
				string prodCode = node.Attributes["code"].Value;

				ArcGISProduct prod = ParseProductCode(prodCode);
				if (!platfSupported.Contains(prod.ToString()))
				{
					continue;
				}

				StringCollection extKeys = new StringCollection();

				//Extensions
				XmlNodeList nodes1 = node.SelectNodes("descendant::Extension");
				
				foreach (XmlNode node1 in nodes1)
				{
					string key 	= node1.Attributes["code"].Value;
					string name	= node1.Attributes["name"].Value;

					//Ignore unsupported extensions
					if (extSupportedPlatf.Contains(prod.ToString()))
					{
    					// Only one ListViewItem exists per extension key, so the name from the
    					// first product that lists a key wins.
    					ListViewItem item = null;

						//Already created?
						if (m_extItems.ContainsKey(key))
						{
							item = (ListViewItem)m_extItems[key];
						}
						else
						{
							item = new ListViewItem(name);
							item.Tag = key;
							m_extItems.Add(key, item);
						}
					}

					// The key is recorded even when no list item was made for it. The product
					// ItemCheck handler skips such keys.
					extKeys.Add(key);
				}

				//Add product
				ProductInfo prodInfo = new ProductInfo(node.Attributes["name"].Value, prodCode, extKeys);
				clbProducts.Items.Add(prodInfo);
			}

			// ProductInfo objects are the list items, and their Name property is what the list
			// shows.
			clbProducts.DisplayMember = "Name";
		}

		/// <summary>
		/// Initialize and display the available license info
		/// </summary>
		/// <param name="prods">Supported platform(s)</param>
		/// <param name="prodExts">Supported platform(s) for the extensions</param>
		/// <param name="presetProdCodes">Product(s) initially selected</param>
		/// <param name="presetExtCodes">Extension(s) initially selected</param>
		public void FillLicenseInfo(ArcGISProduct[] prods, ArcGISProduct[] prodExts, 
			string[] presetProdCodes, string[] presetExtCodes)
		{
			//Init
			FillLicenseInfo(prods, prodExts);

			//PreSelect some products and/or extensions
			this.PreCheckCodes(presetProdCodes, presetExtCodes);
		}

		/// <summary>
		/// Uses the same single platform both for products and for their extensions.
		/// </summary>
		public void FillLicenseInfo(ArcGISProduct product, string[] presetProdCodes, string[] presetExtCodes)
		{
			this.FillLicenseInfo(new ArcGISProduct[] {product},
								 new ArcGISProduct[] {product}, 
								 presetProdCodes, presetExtCodes);
		}

		/// <summary>
		/// Selected products
		/// </summary>
		public string[] SelectedProducts
		{
			get
			{
				// CheckedIndices includes Indeterminate products, so an empty result is also
				// possible after the filter below. Both cases return null.
				if (clbProducts.CheckedIndices.Count == 0)
					return null;

				StringCollection res = new StringCollection();
				foreach (int i in clbProducts.CheckedIndices)
				{
					// Only fully Checked products are reported, and each is reported by its raw
					// XML code attribute.
					if (this.clbProducts.GetItemCheckState(i) == CheckState.Checked)
					{
						ProductInfo prodInfo = (ProductInfo)clbProducts.Items[i];
						res.Add(prodInfo.Code);
					}
				}

				if (res.Count == 0)
					return null;
				else
				{
					//Return the string array
					string[] ss = new string[res.Count];
					res.CopyTo(ss, 0);
					return ss;
				}
			}
		}

		/// <summary>
		/// Selected extensions
		/// </summary>
		public string[] SelectedExtensions
		{
			get
			{
				// Only extensions currently shown can be in CheckedItems, so ticked but hidden
				// extensions are left out. The method returns null when nothing is ticked.
				if (lvwExts.CheckedItems.Count == 0)
				{
					return null;
				}
				else
				{
					string[] exts = new string[lvwExts.CheckedItems.Count];
					int i = 0;
					foreach (ListViewItem item in lvwExts.CheckedItems)
					{
						exts[i] = item.Tag.ToString();
						i++;
					}

					return exts;
				}
			}
		}

		/// <summary>
		/// The box starts disabled and is enabled by product checks. The value can be set whether
		/// or not the box is enabled.
		/// </summary>
		public bool ShutDownAppWithLicFail
		{
			get
			{
				return this.chkShutDown.Checked;
			}
			set
			{
				this.chkShutDown.Checked = value;
			}
		}
		
		private void mnuSel_Click(object sender, System.EventArgs e)
		{
			// The context menu is found through the clicked item, and its SourceControl decides
			// what gets ticked. Only top-level tree nodes are visited.
			MenuItem item = (MenuItem)sender;
			ContextMenu ctx = (ContextMenu)item.Parent;

			if (ctx.SourceControl is System.Windows.Forms.TreeView)
			{
				//Checked? 
				System.Windows.Forms.TreeView tree = (System.Windows.Forms.TreeView)ctx.SourceControl;
				if (tree.CheckBoxes == true)
				{
					tree.SuspendLayout();
					foreach (TreeNode node in tree.Nodes)
					{
						if (!node.Checked)
						node.Checked = true;
					}

					tree.ResumeLayout();
				}

				return;
			}
			else if (ctx.SourceControl is System.Windows.Forms.CheckedListBox)
			{
				//Checkbox
				System.Windows.Forms.CheckedListBox lbox = (System.Windows.Forms.CheckedListBox)ctx.SourceControl;
				for (int i = 0; i < lbox.Items.Count; i++)
				{
					// Each call raises clbProducts_ItemCheck, so extensions are shown and product
					// states are adjusted one product at a time.
					lbox.SetItemChecked(i, true);
				}

				return;
			}
		}

		private void mnuClear_Click(object sender, System.EventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			ContextMenu ctx = (ContextMenu)item.Parent;

			if (ctx.SourceControl is System.Windows.Forms.TreeView)
			{
				//Checked? 
				System.Windows.Forms.TreeView tree = (System.Windows.Forms.TreeView)ctx.SourceControl;
				if (tree.CheckBoxes == true)
				{
					tree.SuspendLayout();
					foreach (TreeNode node in tree.Nodes)
					{
						if (node.Checked)
						node.Checked = false;
					}

					tree.ResumeLayout();
				}

				return;
			}
			else if (ctx.SourceControl is System.Windows.Forms.CheckedListBox)
			{
				//Checkbox
				System.Windows.Forms.CheckedListBox lbox = (System.Windows.Forms.CheckedListBox)ctx.SourceControl;
				for (int i = 0; i < lbox.Items.Count; i++)
				{
					// Each untick runs the product handler, which hides extensions that no
					// remaining ticked product lists.
					lbox.SetItemChecked(i, false);
				}

				return;
			}
		}

		/// <summary>
		/// Both entries start disabled and are enabled only when there is something to tick or
		/// untick.
		/// </summary>
		private void ctxCheck_Popup(object sender, System.EventArgs e)
		{
			//Disable all the entry
			this.mnuSel.Enabled = this.mnuClear.Enabled = false;

			ContextMenu ctx = (ContextMenu)sender;

			if (ctx.SourceControl is System.Windows.Forms.TreeView)
			{
				//Checked? 
				System.Windows.Forms.TreeView tree = (System.Windows.Forms.TreeView)ctx.SourceControl;
				if (tree.CheckBoxes == true)
				{
					foreach (TreeNode node in tree.Nodes)
					{
						if (!node.Checked)
							this.mnuSel.Enabled = true;
						else 
							this.mnuClear.Enabled = true;
					}
				}
			}
			else if (ctx.SourceControl is System.Windows.Forms.CheckedListBox)
			{
				//Checkbox
				System.Windows.Forms.CheckedListBox lbox = (System.Windows.Forms.CheckedListBox)ctx.SourceControl;
				
				// Indeterminate items count as checked here, so Clear All stays enabled when every
				// remaining product is Indeterminate.
				this.mnuClear.Enabled = lbox.CheckedIndices.Count > 0;
				this.mnuSel.Enabled = lbox.CheckedIndices.Count < lbox.Items.Count;
			}
		}

		/// <summary>
		/// Extension presets are applied only when at least one product preset is given. They come
		/// after the products, because an extension can be ticked only once a checked product has
		/// made it visible.
		/// </summary>
		private void PreCheckCodes(string[] presetProdCodes, string[] presetExtCodes)
		{
			if (presetProdCodes != null && presetProdCodes.Length > 0)
			{
				StringCollection presets = new StringCollection();
				presets.AddRange(presetProdCodes);

				//Products
				string format = @"esriLicenseProductCode.{0}";

				ArrayList checkedItems = new ArrayList();
				for (int i = 0; i < this.clbProducts.Items.Count; i++)
				{
					ProductInfo prodInfo = (ProductInfo)clbProducts.Items[i];
					// A preset matches when it equals the prefix, a dot and the product's Code.
					// Example: Code "C" matches the preset "esriLicenseProductCode.C". Each match
					// is removed, so the loop stops once every preset is found.
					string key = string.Format( format , prodInfo.Code);
					if (presets.Contains(key))
					{
						checkedItems.Add(i);
						presets.Remove(key);
						if (presets.Count == 0)
							break;
					}
				}

				//Update UI
				foreach (int i in checkedItems)
				{
					// Checking each product here runs clbProducts_ItemCheck, which shows that
					// product's extensions before the extension presets are applied.
					clbProducts.SetItemCheckState(i, CheckState.Checked);
				}

				//Extensions
				if (presetExtCodes != null && presetExtCodes.Length > 0)
				{
					presets = new StringCollection();
					presets.AddRange(presetExtCodes);

					format = @"esriLicenseExtensionCode.{0}";

					foreach (DictionaryEntry de in m_extItems)
					{
						string key = string.Format( format, de.Key);
						if (presets.Contains(key))
						{
							ListViewItem item = (ListViewItem)de.Value;
							// A hidden extension is left unticked, and its preset stays in the
							// list. Ticking a shown one runs lvwExts_ItemCheck, which may turn
							// checked products Indeterminate.
							if (item.ListView != null)
							{
								item.Checked = true;
								presets.Remove(key);
								if (presets.Count == 0)
									break;
							}
						}
					}
				}
			}	
		}

		/// <summary>
		/// Strips the prefix, then searches the remainder for "Engine", then "Server", then "Arc".
		/// The first match wins, so a remainder containing both Engine and Arc maps to Engine. Any
		/// other code, or one without the prefix, maps to Unknown.
		/// </summary>
		private ArcGISProduct ParseProductCode(string productCode)
		{
			string esriLicProductCode = @"esriLicenseProductCode";

			if (productCode.StartsWith(esriLicProductCode))
			{
				string platform = productCode.Substring(esriLicProductCode.Length);
				if (platform.IndexOf(ArcGISProduct.Engine.ToString()) > -1)
					return ArcGISProduct.Engine;

				if (platform.IndexOf(ArcGISProduct.Server.ToString()) > -1)
					return ArcGISProduct.Server;

				if (platform.IndexOf("Arc") > -1)
					return ArcGISProduct.Desktop;
			}
			
			return ArcGISProduct.Unknown;
		}
	}
}
