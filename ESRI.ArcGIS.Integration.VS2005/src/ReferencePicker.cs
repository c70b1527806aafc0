/*
 * Lets the user pick ArcGIS assemblies from a tree and collect them in a list of chosen
 * references. The tree is fed from an XML catalogue, narrowed to the ESRI.ArcGIS DLL files
 * actually present under the install folder. FillReferenceInfo must run first. It records which
 * products are installed, loads the catalogue and pre-builds three filter views: a product combo,
 * per-product feature drop-downs and a merged building-block drop-down, each keeping its lookup
 * data in a control's Tag. It then applies defaults or IDE-persisted settings and switches to one
 * filter. After that, check, click and toggle events add or remove tree nodes or rebuild the tree,
 * either grouped under headers or as one flat sorted list. Add resolves each chosen node to a full
 * path, plus namespaces when a project is set, caching the list item for reuse; PersistSettings
 * writes the filter state back to the IDE.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using EnvDTE;
using System.Xml;
using System.Reflection;
using ESRI.ArcGIS.Integration;
using System.Diagnostics;

namespace ESRI.ArcGIS.Integration.VS2005 {
	internal partial class ReferencePicker : UserControl 
    {
        #region Members
        #region Static Members
        // References to SDK Installed Path
        private static string ArcGISDotnetPath = InstallConfiguration.ArcGISInstallDotNet(ArcGISProduct.Unknown);

        /// <summary>
        /// Pipe-separated block names used when nothing is persisted. CheckDefaultOptions and
        /// CheckDefaultBuildingBlocks split them and check each matching menu item. A name that the
        /// catalogue never produced simply finds no item and is skipped.
        /// </summary>
        public const string DefaultBlocks = "Analysis|Data Compilation|Framework|Geodatabase|Mapping|Geoprocessing|Language Utility";
        /// <summary>
        /// Matched against feature item Names, which AddProductMenuItems builds as "&lt;product&gt;
        /// &lt;feature&gt;", so each entry needs the product prefix. For example, "Engine (Core)"
        /// matches the "(Core)" pseudo-feature that GetFeatures creates for Engine assemblies
        /// without Feature elements.
        /// </summary>
        public const string DefaultFeatures = "Desktop ArcMap|Desktop ArcCatalog|Engine (Core)|Server (Core)";
        #endregion

        /// <summary>
        /// Keys under which PersistSettings stores state in the IDE and CheckDefaultOptions reads
        /// it back. The filter and group values are stored as enum names and parsed with
        /// Enum.Parse. The product, feature and block values are comma-joined lists that
        /// PersistArray splits again.
        /// </summary>
        public const string VarPersistFilter = "ArcGISReferenceFilter";
        public const string VarPersistFeatureProduct = "ArcGISReferenceFeatureProduct";
        public const string VarPersistBlockProduct = "ArcGISReferenceBlockProduct";
        public const string VarPersistBlocks = "ArcGISReferenceBlocks";
        public const string VarPersistFeatures = "ArcGISReferenceFeatures";
        public const string VarPersistRecent = "ArcGISReferenceRecent";
        public const string VarPersistGroup = "ArcGISReferenceGroup";
        
        /// <summary>
        /// Path of the assembly catalogue. If this file does not exist, FillReferenceInfo disables
        /// the whole control before building any view.
        /// </summary>
        private readonly string C_ASSEMXMLFILE = Path.Combine(PackageUtility.SDKPackageXMLDir, "assemblyGroups_Extension.xml");
        private EnvDTE.DTE m_ide;
        /// <summary>
        /// File names of the ESRI references already in the referencing project. They are compared
        /// with a node's Text, which is a file name, to pick icon 1 (existing) or 0 (new). The list
        /// starts empty so icon selection works before any project is set.
        /// </summary>
        private List<string> m_projReferences = new List<string>();
        /// <summary>
        /// Products whose SDK reports as installed, filled by FillReferenceInfo. It stays null
        /// until that call, so the Prepare methods depend on it having run.
        /// </summary>
        private List<ArcGISProduct> m_installedProds;
        private ArcGISProduct m_product;
        private ArcGISApp m_app;
        /// <summary>
        /// Input for MatchItemsWithName, which has the Predicate signature needed by List.Find and
        /// so cannot take the name as a parameter. Every caller assigns it just before the search.
        /// </summary>
        private String m_searchName = string.Empty;
        /// <summary>
        /// Captured when the tree's context menu opens. The select, unselect and collapse handlers
        /// therefore act on the node under the mouse at that moment, not on the node selected in
        /// the tree.
        /// </summary>
        private System.Windows.Forms.TreeViewHitTestInfo m_hitTestNode;
        /// <summary>
        /// Cache of every list item that Add has ever created, including items later removed from
        /// the list view. Re-adding an assembly reuses its cached item instead of resolving the
        /// file again, and ReferencingProject refreshes the icons of all cached items.
        /// </summary>
        private List<ListViewItem> m_selItems;
        /// <summary>
        /// True only while a referencing project is set. It decides whether ResolveAssembly loads
        /// the assembly to read its namespaces or only computes its full path.
        /// </summary>
        private bool m_discoverNamespace;
        /// <summary>
        /// Lower-case file names, without extension, of every ESRI.ArcGIS.*.dll found under the
        /// install folder. AssemblyRelativePath drops catalogue entries not listed here, so the
        /// views only offer files that exist.
        /// </summary>
        private List<string> m_assemblyFiles;

        #region Enums
        /// <summary>
        /// Criteria for filtering
        /// </summary>
        public enum AssemblyFilter
        {
            /// <summary>
            /// Stored in stripBtnFilter.Tag as the active filter. SwitchFilter handles None like
            /// Feature, and groupButton_CheckedChanged builds nothing for None.
            /// </summary>
            None, Product, Feature, Block
        }

        /// <summary>
        /// TreeView Group by makes Alphabetizing inconsistent.
        /// </summary>
        private enum ViewSort
        {
            /// <summary>
            /// Persisted under VarPersistGroup as the enum name. Group keeps header nodes with
            /// expandable children, while Alphabetical shows one flat list sorted by file name.
            /// </summary>
            Group, Alphabetical
        }
        #endregion
        #endregion

        #region Constructor
        public ReferencePicker() {
            // Must run first, because every later statement touches designer-created controls.
            InitializeComponent();
            m_selItems = new List<ListViewItem>();

            // assign individual assembly filter conditions
            featureToolStripMenuItem.Tag = AssemblyFilter.Feature;
            // AssemblyFilter_DropDownItemClicked and ShowStripButtonsByFilter read these Tags to
            // learn which filter a clicked menu item stands for.
            blockToolStripMenuItem.Tag = AssemblyFilter.Block;
            productToolStripMenuItem.Tag = AssemblyFilter.Product;
            // Must be set before the group button is clicked below. groupButton_CheckedChanged
            // unboxes this Tag as an AssemblyFilter, and a null Tag would fail that cast.
            stripBtnFilter.Tag = AssemblyFilter.None;

            // assign product to block and feature assembly
            blockDesktopItem.Tag = featureDesktopItem.Tag = ArcGISProduct.Desktop;
            // Both pickers share one ArcGISProduct Tag per product.
            // productToolStripMenuItem_CheckedChanged uses it to know which product changed, and
            // PersistSettings writes its name. The group button click that follows checks
            // groupButton and so puts the tree into grouped mode from the start.
            blockEngineItem.Tag = featureEngineItem.Tag = ArcGISProduct.Engine;
            blockServerItem.Tag = featureServerItem.Tag = ArcGISProduct.Server;

            // initialize the assembly browser based on default assembly groups.
            groupButton.PerformClick();

            // selected assemblies browser extended view
            ListViewSorterSpecial sorter = new ListViewSorterSpecial(null);
            // The sorter is pointed at the index of the column that holds the node's file-name
            // text. btnAdd_Click stores that text as SubItems[1].
            sorter.BubbleCheckedItems = false;
            sorter.SortColumnIndex = colSelectedAssembly.Index;
            lvwSelected.ListViewItemSorter = sorter;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets DLLNames of Selected Reference
        /// </summary>
        public List<string> SelectedAssemblyNamespaces {
            // Each item's Tag is the namespace list ResolveAssembly returned at first Add. It is
            // empty when no project was set at that time or loading failed. Lists are concatenated
            // as-is, so a namespace spread over two assemblies appears twice.
            get {
                List<string> result = new List<string>();
                foreach (ListViewItem itm in lvwSelected.Items) {
                    List<string> curItems = itm.Tag as List<string>;
                    if (curItems.Count > 0)
                        result.AddRange(curItems.ToArray());
                }
                return result;
            }
        }

        /// <summary>
        /// Gets FullPath of Selected Reference
        /// </summary>
        public List<string> SelectedAssemblies {
            // An item's Name is the resolved full path, or the raw catalogue name when the file
            // was missing at Add time. Checking File.Exists here therefore drops "not found"
            // entries and any file deleted since.
            get {
                List<string> result = new List<string>(lvwSelected.Items.Count);
                foreach (ListViewItem itm in lvwSelected.Items) {
                    if (File.Exists(itm.Name))
                        result.Add(itm.Name);
                }
                return result;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Populates assembly information
        /// </summary>
        /// <param name="product">ArcGIS Product</param>
        /// <param name="app">ArcGIS Application</param>
        /// <param name="ide">Visual Studio DTE</param>
        public void FillReferenceInfo(ArcGISProduct product, ArcGISApp app, EnvDTE.DTE ide) {
            // Sets up the whole control. It records installed products, loads the catalogue, fills
            // all three filter views, applies options, and finally shows one filter. It must be
            // called before the user interacts, since most handlers read data stored in control
            // Tags here.
            m_ide = ide;
            m_installedProds = new List<ArcGISProduct>();
            // filter products that are not installed
            foreach (ArcGISProduct prod in Enum.GetValues(typeof(ArcGISProduct))) {
                if (prod == ArcGISProduct.Unknown)
                    continue;
                else if (!InstallConfiguration.ArcGISSDKInstalled(prod)) {
                    GetFeatureProductMenuItem(prod).Enabled = false;
                    GetBlockProductMenuItem(prod).Enabled = false;
                }
                else
                    m_installedProds.Add(prod);
            }
            m_product = product;
            m_app = app;

            // The control is disabled and left empty when the catalogue is missing, when no SDK is
            // installed, or when a specific product was requested but is not installed. Returning
            // here also means no view data is stored in any Tag.
            if (!File.Exists(C_ASSEMXMLFILE) || m_installedProds.Count == 0 ||
                (m_product != ArcGISProduct.Unknown && !m_installedProds.Contains(m_product))) {
                toolStripAssem.Enabled = statusStripFilter.Enabled = tvwAssems.Enabled = lvwSelected.Enabled = btnAdd.Enabled = btnRemove.Enabled = false;
                return;
            }

            // Enumerates all ArcGIS assembly files from the installation folder.
            m_assemblyFiles = new List<string>();
            // The search is recursive over the install folder. Names are stored without extension
            // and in lower case, so "…\ESRI.ArcGIS.Carto.dll" becomes "esri.arcgis.carto", and
            // AssemblyRelativePath can compare case-insensitively.
            string[] allDlls = Directory.GetFiles(ArcGISDotnetPath, "ESRI.ArcGIS.*.dll", SearchOption.AllDirectories);
            foreach (string dll in allDlls)
                m_assemblyFiles.Add(Path.GetFileNameWithoutExtension(dll).ToLower());

            // The three Prepare calls must come before the option logic below. CheckDefaultOptions
            // and CheckDefaultBuildingBlocks look up the menu items and the blockDropDown.Tag
            // dictionary that these calls create.
            XmlDocument doc = new XmlDocument();
            doc.Load(C_ASSEMXMLFILE);
            // pre-fill Products for Filter by Product
            PrepareProductView(doc);
            // pre-fill Features for Filter by Feature
            PrepareFeatureView(doc);
            // pre-fill Blocks for Filter by Block
            PrepareBlockView(doc);
            // Initialize Filter
            AssemblyFilter firstFilter = AssemblyFilter.Feature;
            // DEFAULT OPTIONS: if settings don't exist or options on the IDE
            if ((m_product != ArcGISProduct.Unknown)) {
                // With a known product, persisted settings are ignored. The product's feature
                // picker item is checked, and then either all its features or only those whose
                // Name contains the application name. For example, an application named ArcMap
                // matches "Desktop ArcMap".
                GetFeatureProductMenuItem(m_product).Checked = true;
                List<ToolStripItem> features;
                if (m_app == ArcGISApp.Unknown)
                    features = GetFeatureItems(m_product);
                else
                    features = GetFeatureItems(m_product, m_app.ToString());
                foreach (ToolStripItem feature in features) {
                    if (feature is ToolStripMenuItem) ((ToolStripMenuItem)feature).Checked = true;
                }
                CheckDefaultBuildingBlocks(m_product);
            }
            else {
                // Without a target product, persisted IDE values (or built-in defaults) decide the
                // checked items, the grouping and the filter to show.
                firstFilter = CheckDefaultOptions(ide);
            }
            // Makes the chosen filter's strip controls visible and fills the tree for it.
            SwitchFilter(firstFilter);
        }

        /// <summary>
        /// project whose reference is being picked up.
        /// </summary>
        public EnvDTE.Project ReferencingProject {
            // Setting a project loads its ESRI references and turns on namespace discovery for
            // later Adds; null clears both. Tree and list icons are then refreshed to match.
            // Namespaces already stored in cached items are not recomputed.
            set {
                if (value != null) {
                    m_projReferences = IDEWorker.GetESRIReferences(value, false);
                    m_discoverNamespace = true;
                }
                else {
                    m_projReferences.Clear();
                    m_discoverNamespace = false;
                }
                MarkExistingReferences();
                // Update the icons of the selected assemblies to reflect the existing project references.
                foreach (ListViewItem item in m_selItems) {
                    // Icon 2 was chosen at Add time because the file was missing, and it is kept.
                    // Other items switch between 1 and 0 by looking up SubItems[1], the file name,
                    // in the new project's reference list.
                    if (item.ImageIndex != 2) // "Assembly not found" icon
                        item.ImageIndex = item.StateImageIndex = (m_projReferences.Contains(item.SubItems[1].Text) ? 1 : 0); // "Existing" or "New" Icon
                }
            }
        }

        /// <summary>
        /// Clear all selected assemblies in the list.
        /// </summary>
        public void ClearSelectedAssemblies() {
            // Only the visible list is cleared. Cached items in m_selItems remain, so adding the
            // same assembly again reuses its earlier resolution.
            lvwSelected.Items.Clear();
        }
        #endregion

        #region Persistence values
        /// <summary>
        /// Writes the current picker state to the IDE as comma-joined strings. PersistArray later
        /// splits on commas, so any stored name must not contain a comma to round-trip intact.
        /// </summary>
        public void PersistSettings(EnvDTE.DTE ide) {
            // Persist Block Products
            List<string> selectedBlockProducts = new List<string>();
            // Block products are stored by their Tag enum name, for example "Desktop,Server",
            // because PersistProductArray parses them back with Enum.Parse.
            foreach (ToolStripItem prod in blockProductPicker.DropDownItems){
                if (prod is ToolStripMenuItem && prod.Tag != null) {
                    ArcGISProduct p = (ArcGISProduct)prod.Tag;
                    if (((ToolStripMenuItem)prod).Checked) selectedBlockProducts.Add(p.ToString());
                }
            }
            string temp = string.Join(",", selectedBlockProducts.ToArray());
            IDEWorker.SetDTEPersist(ide, VarPersistBlockProduct, temp);

            // Persist Building Blocks
            List<string> selectedBlocks = new List<string>();
            // Checked blocks are stored by Name whether enabled or not. A block disabled by an
            // unchecked product is therefore still restored as checked next time.
            foreach (ToolStripItem blk in blockDropDown.DropDownItems) {
                if (blk is ToolStripMenuItem && ((ToolStripMenuItem)blk).Checked)
                    selectedBlocks.Add(blk.Name);
            }
            temp = string.Join(",", selectedBlocks.ToArray());
            IDEWorker.SetDTEPersist(ide, VarPersistBlocks, temp);

            // Persist Feature Products
            selectedBlockProducts.Clear();
            List<string> selectedFeatures = new List<string>();
            // The product list is cleared and reused for feature products. For each product, its
            // checked features are collected by Name in the "<product> <feature>" form, which
            // GetFeatureItem can match exactly on restore.
            foreach (ToolStripItem prod in featureProductPicker.DropDownItems) {
                if (prod is ToolStripMenuItem) {
                    ArcGISProduct p = (ArcGISProduct)prod.Tag;
                    if (((ToolStripMenuItem)prod).Checked) selectedBlockProducts.Add(p.ToString());
                    // Collects all product-specific features
                    foreach (ToolStripItem feat in GetFeatureItems(p)) {
                        if (feat is ToolStripMenuItem && ((ToolStripMenuItem)feat).Checked)
                            selectedFeatures.Add(feat.Name);
                    }
                }
            }
            temp = string.Join(",", selectedBlockProducts.ToArray());
            IDEWorker.SetDTEPersist(ide, VarPersistFeatureProduct, temp);
            // Persist Features
            temp = string.Join(",", selectedFeatures.ToArray());
            IDEWorker.SetDTEPersist(ide, VarPersistFeatures, temp);

            // Current Assembly Filter option
            IDEWorker.SetDTEPersist(ide, VarPersistFilter, stripBtnFilter.Tag);
            // Assembly grouping option
            ViewSort group = (groupButton.Checked ? ViewSort.Group : ViewSort.Alphabetical);
            // The filter Tag and the grouping mode are stored as enum values, which
            // CheckDefaultOptions reads back as text and parses by name.
            IDEWorker.SetDTEPersist(ide, VarPersistGroup, group);
        }
        #endregion

        /// <summary>
        /// Sets every assembly node's icon to 1 when its file name is a project reference and to 0
        /// otherwise. It is called after the project changes and after the tree is flattened.
        /// </summary>
        private void MarkExistingReferences() {
            foreach (TreeNode assm in AssemblyNodes) {
                assm.ImageIndex = assm.SelectedImageIndex = assm.StateImageIndex = (m_projReferences.Contains(assm.Text) ? 1 : 0);
            }
        }

        #region Product View
        /// <summary>
        /// Returns only assembly nodes. In grouped view these are the children of each header; in
        /// flat view they are the roots. The nodes are copied into a new list, so callers get a
        /// snapshot rather than the live collections.
        /// </summary>
        private List<TreeNode> AssemblyNodes {
            get {
                bool isProductView = IsShowGroup(tvwAssems);
                List<TreeNode> result = new List<TreeNode>();
                if (isProductView) {
                    foreach (TreeNode group in tvwAssems.Nodes) {
                        if (group.Nodes.Count > 0) {
                            TreeNode[] subnodes = new TreeNode[group.Nodes.Count];
                            group.Nodes.CopyTo(subnodes, 0);
                            result.AddRange(subnodes);
                        }
                    }
                }
                else if (tvwAssems.Nodes.Count > 0) {
                    TreeNode[] subnodes = new TreeNode[tvwAssems.Nodes.Count];
                    tvwAssems.Nodes.CopyTo(subnodes, 0);
                    result.AddRange(subnodes);
                }
                return result;
            }
        }
        #endregion

        #region Preparation
        /// <summary>
        /// Add unique products to the combo box.
        /// </summary>
        /// <param name="doc">XML document containing the assembly information.</param>
        private void PrepareProductView(XmlDocument doc) {
            // Builds a map from product name to the relative paths of its assemblies and stores it
            // in the combo's Tag. Keys come out sorted, and "All" is then inserted at index 0.
            // With Desktop and Engine installed, the items are "All", "Desktop", "Engine", and the
            // text of index 1 or higher is a map key.
            SortedList<string, List<string>> productContainer = new SortedList<string, List<string>>();
            stripCboProducts.Tag = productContainer;
            if (m_product == ArcGISProduct.Unknown) {
                foreach (ArcGISProduct prod in m_installedProds) {
                    if (prod == ArcGISProduct.Unknown) continue;
                    if (m_product == ArcGISProduct.Unknown || m_product == prod)
                        productContainer.Add(prod.ToString(), GetProductAssemblies(doc, prod));
                }
            }
            else {
                // With a target product there is one entry. If an application is also given, it
                // holds only assemblies whose Feature text equals the application name.
                if (m_app == ArcGISApp.Unknown)
                    productContainer.Add(m_product.ToString(), GetProductAssemblies(doc, m_product));
                else
                    productContainer.Add(m_product.ToString(), GetProductAssemblies(doc, m_product, m_app.ToString()));
            }
            // populate all retrieved products
            foreach (string prodName in productContainer.Keys) {
                stripCboProducts.Items.Add(prodName);
            }
            stripCboProducts.Items.Insert(0, "All");
        }

        /// <summary>
        /// Add unique features to the combo box.
        /// </summary>
        /// <param name="doc">XML document containing the assembly information.</param>
        private void PrepareFeatureView(XmlDocument doc) {
            // Adds each installed product's features as check items under that product's
            // drop-down. With a target product only that product is filled, and
            // SetActiveFeatureProduct disables the other product items.
            if (m_product == ArcGISProduct.Unknown) {
                SortedList<string, StringCollection> features; // mapping of features with [filename, relative-path]
                foreach (ArcGISProduct prod in m_installedProds) {
                    if (m_product == ArcGISProduct.Unknown || prod == m_product) {
                        features = GetFeatures(doc, prod);
                        AddProductMenuItems(prod, features);
                    }
                }
            }
            else {
                SortedList<string, StringCollection> features;
                if (m_app == ArcGISApp.Unknown)
                    features = GetFeatures(doc, m_product); // mapping of features with [filename, relative-path]
                else
                    features = GetFeatures(doc, m_product, m_app.ToString());

                AddProductMenuItems(m_product, features);
                SetActiveFeatureProduct(m_product);
            }
        }

        /// <summary>
        /// Add unique building blocks to the drop-down menu.
        /// </summary>
        /// <param name="doc">XML document containing the assembly information.</param>
        private void PrepareBlockView(XmlDocument doc) {
            // Builds a map from product to its block map, then merges every product's blocks into
            // one menu. The items are created disabled; EnableBlockByProduct enables them once an
            // owning product is checked. The map is stored in blockDropDown.Tag for the block
            // handlers.
            Dictionary<ArcGISProduct, SortedList<string, StringCollection>> productBlockList = new Dictionary<ArcGISProduct, SortedList<string, StringCollection>>();
            if (m_product == ArcGISProduct.Unknown) {
                
                foreach (ArcGISProduct prod in m_installedProds) {
                    if (m_product == ArcGISProduct.Unknown || prod == m_product) {
                        // Get a list of [block name, containing assemblies] for target product.
                        SortedList<string, StringCollection> overallBlocks = GetBlocks(doc, prod);
                        productBlockList.Add(prod, overallBlocks);
                        AddBlockMenuItems(overallBlocks, false);
                    }
                }
            }
            else {
                // Get a list of [block name, containing assemblies] for target product.
                SortedList<string, StringCollection> overallBlocks;
                // With an application, blocks come only from assemblies listing that application
                // as a feature under the product.
                if (m_app != ArcGISApp.Unknown)
                    overallBlocks = GetBlocksByFeature(doc, m_product, m_app.ToString());
                else
                    overallBlocks = GetBlocks(doc, m_product);
                AddBlockMenuItems(overallBlocks, false);
                productBlockList.Add(m_product, overallBlocks);
                SetActiveBlockProduct(m_product);
            }
            blockDropDown.Tag = productBlockList;
        }
        #endregion
        #region Persistence Method
        /// <summary>
        /// Returns null for a missing or empty value, and callers treat null and empty alike as
        /// "use defaults". A stored "Desktop,Engine" becomes ["Desktop", "Engine"].
        /// </summary>
        private List<string> PersistArray(EnvDTE.DTE ide, string keyName) {
            // Retrieve persisted array: Assembly Filter, Assembly Features/Blocks, Recent Files
            object prodPersist = IDEWorker.GetDTEPersist(ide, keyName);
            if (prodPersist != null && prodPersist.ToString() != string.Empty) {
                string[] prodArray = prodPersist.ToString().Split(',');
                List<string> prodList = new List<string>();
                prodList.AddRange(prodArray);
                return prodList;
            }
            return null;
        }

        private List<ArcGISProduct> PersistProductArray(EnvDTE.DTE ide, string keyName) {
            List<string> prodList = PersistArray(ide, keyName);
            List<ArcGISProduct> curProductList = null;
            if (prodList != null) {
                // Each entry must be an exact ArcGISProduct name, because Enum.Parse throws on any
                // other text.
                curProductList = prodList.ConvertAll(new Converter<string, ArcGISProduct>(StringToProduct));
            }
            return curProductList;
        }

        private ArcGISProduct StringToProduct(string prod) {
            return (ArcGISProduct)Enum.Parse(typeof(ArcGISProduct), prod);
        }
        #endregion

        #region Preparation Methods
        /// <summary>
        /// Set default values or values from persistence
        /// </summary>
        /// <param name="ide">Visual Studio Form</param>
        private AssemblyFilter CheckDefaultOptions(EnvDTE.DTE ide) {
            // Reads persisted values (when an IDE is given), falls back to defaults for any
            // missing list, and checks the matching menu items. It returns the filter to show.
            // Checking items raises their CheckedChanged handlers, but stripBtnFilter.Tag is still
            // None here, so those handlers only update tooltips and add no tree nodes.
            AssemblyFilter curFilter = AssemblyFilter.Feature;

            List<string> curFeatures = null;
            List<string> curBlocks = null;
            List<ArcGISProduct> curFeatureProduct = null;
            List<ArcGISProduct> curBlockProduct = null;
            ViewSort curGroup = ViewSort.Group;
            // READ from persisted placed as stored via DTE
            if (ide != null) {
                curFeatureProduct = PersistProductArray(ide, VarPersistFeatureProduct);
                curBlockProduct = PersistProductArray(ide, VarPersistBlockProduct);
                curFeatures = PersistArray(ide, VarPersistFeatures);
                curBlocks = PersistArray(ide, VarPersistBlocks);

                object filter = IDEWorker.GetDTEPersist(ide, VarPersistFilter);
                // Both values are stored as enum names. Text that is not a member name makes
                // Enum.Parse throw.
                if (filter != null) curFilter = (AssemblyFilter)Enum.Parse(typeof(AssemblyFilter), filter.ToString());
                object group = IDEWorker.GetDTEPersist(ide, VarPersistGroup);
                if (group != null) curGroup = (ViewSort)Enum.Parse(typeof(ViewSort), group.ToString());
            }
            // SET DEFAULT values if they didn't exist
            if (curFeatureProduct == null || curFeatureProduct.Count == 0) {
                curFeatureProduct = new List<ArcGISProduct>();
                curFeatureProduct.Add(ArcGISProduct.Desktop);
                curFeatureProduct.Add(ArcGISProduct.Engine);
                curFeatureProduct.Add(ArcGISProduct.Server);
            }
            if (curBlockProduct == null || curBlockProduct.Count == 0) {
                curBlockProduct = new List<ArcGISProduct>();
                curBlockProduct.Add(ArcGISProduct.Desktop);
                curBlockProduct.Add(ArcGISProduct.Engine);
                curBlockProduct.Add(ArcGISProduct.Server);
            }
            if (curFeatures == null || curFeatures.Count == 0) {
                curFeatures = new List<string>(DefaultFeatures.Split('|'));
            }
            if (curBlocks == null || curBlocks.Count == 0) {
                curBlocks = new List<string>(DefaultBlocks.Split('|'));
            }

            // Apply last products
            ToolStripMenuItem prodItem;
            // Products without a picker item, such as Unknown, return null and are skipped.
            foreach (ArcGISProduct prod in curFeatureProduct) {
                prodItem = GetFeatureProductMenuItem(prod);
                if (prodItem != null)
                    prodItem.Checked = true;
            }
            List<string> checkBlocks = null;
            Dictionary<ArcGISProduct, SortedList<string, StringCollection>> pbList = (Dictionary<ArcGISProduct, SortedList<string, StringCollection>>)blockDropDown.Tag;
            // Each block product is checked. When it is enabled, meaning installed, its block
            // items are enabled too, so the checked-and-enabled blocks become visible to
            // UpdateBlockViewFromScratch.
            foreach (ArcGISProduct prod in curBlockProduct) {
                prodItem = GetBlockProductMenuItem(prod);
                if (prodItem != null) {
                    prodItem.Checked = true;
                    // group names for blocks that will be checked later on
                    if (prodItem.Enabled == true) EnableBlockByProduct(pbList, prod, out checkBlocks);
                }
            }
            // Features are matched by full Name across all products. GetFeatureItem skips products
            // whose drop-down is disabled, so those names are not restored.
            foreach (string feat in curFeatures) {
                ToolStripItem featItem = GetFeatureItem(feat, false);
                if (featItem != null && featItem is ToolStripMenuItem)
                    ((ToolStripMenuItem)featItem).Checked = true;
            }
            // Blocks are checked even if they stay disabled, so they reappear as soon as an owning
            // product is checked.
            foreach (string blk in curBlocks) {
                ToolStripItem blkItem = GetBlockItem(blk);
                if (blkItem != null && blkItem is ToolStripMenuItem)
                    ((ToolStripMenuItem)blkItem).Checked = true;
            }
            // Choosing alphabetical checks alphaButton. Its handler unchecks groupButton, which
            // flattens the tree.
            if (curGroup == ViewSort.Alphabetical)
                alphaButton.PerformClick();
            else
                groupButton.PerformClick();  // Shows Plug/Minus Tree and prepares building block view

            return curFilter;
        }

        /// <summary>
        /// Check all building blocks by default.
        /// </summary>
        /// <param name="prod">Target product of ArcGIS.</param>
        private void CheckDefaultBuildingBlocks(ArcGISProduct prod) {
            // Checks the product's block item and, when that item is enabled, enables the blocks
            // the product offers. It then checks the default block names. Names not present in the
            // menu are skipped.
            ToolStripMenuItem product = GetBlockProductMenuItem(prod);
            if (product != null) {
                product.Checked = true;
                if (product.Enabled) {
                    List<string> modifiedGroups;
                    var productBlockLists = (Dictionary<ArcGISProduct, SortedList<string, StringCollection>>)blockDropDown.Tag;
                    EnableBlockByProduct(productBlockLists, prod, out modifiedGroups);
                }
            }

            // check the default building blocks
            foreach (string buildingBlock in DefaultBlocks.Split('|')) {
                ToolStripItem block = GetBlockItem(buildingBlock);
                if (block != null && block is ToolStripMenuItem)
                    ((ToolStripMenuItem)block).Checked = true;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Switch assembly filter while updating certain controls visibility
        /// </summary>
        /// <param name="filter">Selected filter value</param>
        private void SwitchFilter(AssemblyFilter filter) {
            // Clicking the filter menu item runs AssemblyFilter_DropDownItemClicked, which marks
            // it checked and shows that filter's strip controls. The rebuild after the click fills
            // the tree even when the click changed nothing, for example when the filter was
            // already checked. AddAssemblyItems skips nodes already present, so a second fill
            // creates no duplicates.
            switch (filter) {
            case AssemblyFilter.Product:
                productToolStripMenuItem.PerformClick();
                UpdateProductViewFromScratch(tvwAssems);
                break;
            case AssemblyFilter.Feature:
            case AssemblyFilter.None:
                featureToolStripMenuItem.PerformClick();
                UpdateFeatureViewFromScratch(tvwAssems);
                break;
            case AssemblyFilter.Block:
                blockToolStripMenuItem.PerformClick();
                UpdateBlockViewFromScratch(tvwAssems);
                break;
            }
        }

        /// <summary>
        /// Event Handler for assembly filters.
        /// </summary>
        private void AssemblyFilter_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            // Gives the filter menu radio behaviour. Clicking the already checked item does
            // nothing. Otherwise every item is unchecked, the clicked one is checked, the status
            // label shows its text, and the strip controls are switched.
            ToolStripMenuItem item = (ToolStripMenuItem)e.ClickedItem;
            if (!item.Checked) {
                ToolStripDropDownButton barItem = (ToolStripDropDownButton)sender;
                // clear check marks from the previously active filter
                foreach (ToolStripMenuItem prevItem in barItem.DropDownItems) {
                    if (prevItem.Checked) prevItem.Checked = false;
                }
                // switch new filter
                item.Checked = true;
                AssemblyFilter filter = (AssemblyFilter)item.Tag;
                statusLabelFilter.Text = item.Text;
                ShowStripButtonsByFilter(filter);
            }
        }

        /// <summary>
        /// Enable/Disable each button on the strip based on selected toolbar menu item.
        /// </summary>
        /// <param name="filter">Assembly Filter</param>
        private void ShowStripButtonsByFilter(AssemblyFilter filter) {
            // The Tag written here is the single source of the active filter for every other
            // handler. Feature shows the product picker and three product drop-downs, Block shows
            // the block picker and block menu, Product shows the combo, and None hides all of
            // them.
            stripBtnFilter.Tag = filter;
            featureProductPicker.Visible = toolStripSeparator1.Visible =
                desktopToolStripDropDownButton.Visible = engineToolStripDropDownButton.Visible = serverToolStripDropDownButton.Visible =
                (filter == AssemblyFilter.Feature);
            blockProductPicker.Visible = blockDropDown.Visible = (filter == AssemblyFilter.Block);
            stripCboProducts.Visible = (filter == AssemblyFilter.Product);

        }

        /// <summary>
        /// Radio behavior for Toggle buttons
        /// </summary>
        private void toggleGroupOption(object sender, EventArgs e) {
            // Neither toggle button uses CheckOnClick, so a click can only check a button.
            // Unchecking happens through the partner's CheckedChanged handler, and clicking the
            // checked button changes nothing.
            ToolStripButton btn = (ToolStripButton)sender;
            if (!btn.Checked) btn.Checked = true;
        }

        private void alphaButton_CheckedChanged(object sender, EventArgs e) {
            // Keeps the two toggles exclusive. Changing groupButton runs
            // groupButton_CheckedChanged, which sets alphaButton to the value it already has, so
            // no further event fires and the exchange stops.
            groupButton.Checked = !alphaButton.Checked;
        }

        /// <summary>
        /// Compares by file name only, ignoring any hint directory. "Desktop\ESRI.ArcGIS.ArcMapUI"
        /// therefore sorts before "ESRI.ArcGIS.Carto" because "ESRI.ArcGIS.ArcMapUI" is compared
        /// with "ESRI.ArcGIS.Carto".
        /// </summary>
        private int CompareAssemblyNode(string x, string y) {
            string xName = System.IO.Path.GetFileName(x);
            string yName = System.IO.Path.GetFileName(y);
            return xName.CompareTo(yName);
        }

        /// <summary>
        /// Switches between grouped and flat trees. Flattening reuses the existing leaves. Grouping
        /// rebuilds from the active filter's menu state, because flat nodes carry no group
        /// information. Either way the selection is cleared and Add is disabled, since the
        /// previously selected nodes no longer exist.
        /// </summary>
        private void groupButton_CheckedChanged(object sender, EventArgs e) {
            var filter = (AssemblyFilter)stripBtnFilter.Tag;
            // ShowPlusMinus doubles as the grouping flag that IsShowGroup reads, so it must be set
            // before any helper below inspects the tree.
            tvwAssems.ShowPlusMinus = groupButton.Checked;
            if (!groupButton.Checked) {
                tvwAssems.Font = new Font(Font, FontStyle.Regular);
                // Set to -1 in flat view and to 0 in grouped view, where level 0 holds the group
                // headers.
                tvwAssems.SkipSelectLevel = -1;
                List<string> nodes = new List<string>();
                // Collects distinct leaf Names (relative paths) from all groups. An assembly that
                // sits in several groups therefore appears once in the flat list, sorted by file
                // name, with the path as Name and the file name as Text.
                foreach (TreeNode group in tvwAssems.Nodes) {
                    foreach (TreeNode node in group.Nodes) {
                        if (!nodes.Contains(node.Name)) nodes.Add(node.Name);
                    }
                }
                tvwAssems.Nodes.Clear();
                nodes.Sort(CompareAssemblyNode);
                foreach (string node in nodes) tvwAssems.Nodes.Add(node, System.IO.Path.GetFileName(node));
                MarkExistingReferences();
            }
            else {
                tvwAssems.SkipSelectLevel = 0;
                tvwAssems.Nodes.Clear();
                // The tree font is bold in grouped view. Leaves get a regular NodeFont in
                // AddAssemblyItems, so only the headers show bold.
                tvwAssems.Font = new Font(Font, FontStyle.Bold);
                // When Group By Filter is clicked, need to create them from scratch
                if (filter == AssemblyFilter.Block) {
                    UpdateBlockViewFromScratch(tvwAssems);
                }
                else if (filter == AssemblyFilter.Feature) {
                    UpdateFeatureViewFromScratch(tvwAssems);
                }
                else if (filter == AssemblyFilter.Product) {
                    UpdateProductViewFromScratch(tvwAssems);
                }
            }
            alphaButton.Checked = !groupButton.Checked;
            tvwAssems.SelectedNodes.Clear();
            tvwAssems.SelectedNode = null;
            btnAdd.Enabled = false;
        }

        /// <summary>
        /// Event Handler to populate components when submenu button is clicked.
        /// </summary>
        private void subMenu_VisibleChanged(object sender, EventArgs e) {
            // Rebuilds the tree when a filter's strip control becomes visible; becoming hidden is
            // ignored. The three product drop-downs change visibility together in
            // ShowStripButtonsByFilter, so watching the Desktop one alone covers the feature
            // filter.
            if (sender == blockDropDown && blockDropDown.Visible) {
                tvwAssems.Nodes.Clear();
                UpdateBlockViewFromScratch(tvwAssems);
            }
            else if (sender == stripCboProducts && stripCboProducts.Visible) {
                tvwAssems.Nodes.Clear();
                UpdateProductViewFromScratch(tvwAssems);
            }
            else if (sender == desktopToolStripDropDownButton && desktopToolStripDropDownButton.Visible) {
                tvwAssems.Nodes.Clear();
                UpdateFeatureViewFromScratch(tvwAssems);
            }
        }

        /// <summary>
        /// Event Handler to populate and adjust component when ArcGIS product is checked/unchecked.
        /// </summary>
        private void productToolStripMenuItem_CheckedChanged(object sender, EventArgs e) {
            // Shared by the product items of both pickers. The Tag identifies the product, and the
            // active filter decides whether block groups or feature groups are updated. Changes
            // made while the other filter is active only update the picker's tooltip. The tree
            // catches up when that filter is rebuilt.
            ArcGISProduct curProduct = (ArcGISProduct)((ToolStripItem)sender).Tag;
            if (curProduct == ArcGISProduct.Unknown) return;
            AssemblyFilter curFilter = (AssemblyFilter)stripBtnFilter.Tag;
            bool newChecked = ((ToolStripMenuItem)sender).Checked;
            if (curFilter == AssemblyFilter.Block) {
                var pbList = (Dictionary<ArcGISProduct, SortedList<string, StringCollection>>)blockDropDown.Tag;
                if (newChecked) {
                    // For a newly checked product, assemblies it adds to already visible blocks
                    // are appended first. Then blocks only this product offers are enabled, and
                    // those already checked are added as new groups.
                    UpdateBlockGroups(tvwAssems, pbList, true);
                    List<string> modifiedGroups;
                    if (EnableBlockByProduct(pbList, curProduct, out modifiedGroups)) {
                        AddBlockGroupsToView(tvwAssems, modifiedGroups, pbList);
                    }
                }
                else {
                    // For an unchecked product, the still-checked others are gathered. Blocks this
                    // product alone offered are disabled, and their groups are removed if they
                    // were checked. For example, a block offered by both Server and Desktop stays
                    // enabled when Server is unchecked while Desktop remains checked.
                    List<ArcGISProduct> checkedProducts = new List<ArcGISProduct>();
                    if (curProduct != ArcGISProduct.Desktop && blockDesktopItem.Checked)
                        checkedProducts.Add(ArcGISProduct.Desktop);
                    if (curProduct != ArcGISProduct.Server && blockServerItem.Checked)
                        checkedProducts.Add(ArcGISProduct.Server);
                    if (curProduct != ArcGISProduct.Engine && blockEngineItem.Checked)
                        checkedProducts.Add(ArcGISProduct.Engine);
                    List<string> removeGroups;
                    if (DisableBlockByProduct(curProduct, checkedProducts, pbList, out removeGroups)) {
                        RemoveBlockGroupsFromView(tvwAssems, removeGroups, pbList);
                    }
                    // Afterwards, assemblies no longer provided by any remaining active product
                    // and selected block are pruned from the tree.
                    UpdateBlockGroups(tvwAssems, pbList, false);
                }
            }
            else if (curFilter == AssemblyFilter.Feature) {
                ToolStripDropDownButton curItem = GetProductDropDownButton(curProduct);
                if (curItem != null) {
                    // A product with no features keeps its drop-down disabled even when checked.
                    if (newChecked && curItem.DropDownItems.Count == 0) {
                        curItem.Enabled = false;
                    }
                    else {
                        // The drop-down is disabled before its features are removed. In flat view
                        // RemoveFeatureFromView keeps only assemblies of features reachable
                        // through enabled drop-downs, so this product's assemblies are no longer
                        // protected.
                        curItem.Enabled = newChecked;
                        foreach (ToolStripMenuItem item in curItem.DropDownItems) {
                            if (item.Checked) {
                                if (newChecked)
                                    AddFeatureToView(tvwAssems, item.Name, item.Tag as StringCollection);
                                else
                                    RemoveFeatureFromView(tvwAssems, item.Name);
                            }
                        }
                    }
                }
            }
            // UPDATES collection indicating status checked/unchecked
            ToolStripDropDownButton curToolStrip = (sender as ToolStripItem).OwnerItem as ToolStripDropDownButton;  // Handles both Tooltip DropDown items
            // Rebuilds the owning picker's tooltip from checked and enabled items, for example
            // "Selected Product(s): Desktop + Engine". Disabled products are left out even when
            // checked.
            List<string> strArray = new List<string>();
            foreach (ToolStripMenuItem item in curToolStrip.DropDownItems) {
                if (item.Checked && item.Enabled) strArray.Add(item.Text);
            }

            // Writes each state
            curToolStrip.ToolTipText = "Selected Product(s): " + string.Join(" + ", strArray.ToArray());
        }


        /// <summary>
        /// Get current selected feature assemblies in case newly added group is disabled.
        /// </summary>
        private List<string> GetSelectedFeatureAssemblies() {
            // Gathers distinct relative paths from the checked features of every enabled product
            // drop-down, reading the paths stored in each feature's Tag.
            List<string> result = new List<string>();
            foreach (ArcGISProduct product in Enum.GetValues(typeof(ArcGISProduct))) {
                ToolStripDropDownButton prod = GetProductDropDownButton(product);
                if (prod != null && prod.Enabled) {
                    foreach (ToolStripMenuItem feature in prod.DropDownItems) {
                        if (feature.Checked && feature.Tag != null) {
                            StringCollection assms = feature.Tag as StringCollection;
                            foreach (string assm in assms) {
                                if (!result.Contains(assm)) result.Add(assm);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks for an item representing Features under a certain product.
        /// </summary>
        /// <param name="prod">Target Product.</param>
        /// <param name="featureName">String representation of a target feature.</param>
        private ToolStripItem GetFeatureItem(ArcGISProduct prod, string featureName, bool enableOnly) {
            // Returns null when the product has no drop-down, when the drop-down is disabled, or
            // when no item has that Name. With enableOnly set, a matching but disabled item also
            // returns null.
            ToolStripDropDownButton product = GetProductDropDownButton(prod);
            if (product == null || product.Enabled == false) return null;
            foreach (ToolStripItem feature in product.DropDownItems) {
                if (feature.Name == featureName) {
                    if (enableOnly && !feature.Enabled) break;
                    return feature;
                }
            }
            return null;
        }

        /// <summary>
        /// Defaults to enabled items only.
        /// </summary>
        private ToolStripItem GetFeatureItem(ArcGISProduct prod, string featureName) {
            return GetFeatureItem(prod, featureName, true);
        }

        /// <summary>
        /// Tries the products in enum order and returns the first hit. Names carry the product
        /// prefix, so at most one product can match.
        /// </summary>
        private ToolStripItem GetFeatureItem(string featureName, bool enableOnly) {
            foreach (ArcGISProduct prod in Enum.GetValues(typeof(ArcGISProduct))) {
                ToolStripItem item = GetFeatureItem(prod, featureName, enableOnly);
                if (item != null) return item;
            }
            return null;
        }

        /// <summary>
        /// Defaults to enabled items only.
        /// </summary>
        private ToolStripItem GetFeatureItem(string featureName) {
            return GetFeatureItem(featureName, true);
        }

        /// <summary>
        /// Looks for a item that contains part of the string represents Feature. Useful for AppFeature specific filtering.
        /// </summary>
        /// <param name="prod">ArcGIS product.</param>
        /// <param name="matchFeature">String representation of a target feature.</param>
        private List<ToolStripItem> GetFeatureItems(ArcGISProduct prod, string matchFeature) {
            // Matches by case-sensitive substring of the Name. With app "ArcMap", a Desktop item
            // named "Desktop ArcMap" is returned, and so is any other item whose name contains
            // that text.
            List<ToolStripItem> result = new List<ToolStripItem>();
            ToolStripDropDownButton product = GetProductDropDownButton(prod);
            if (product != null)
                foreach (ToolStripItem feature in product.DropDownItems) {
                    if (feature.Name.Contains(matchFeature)) {
                        result.Add(feature);
                    }
                }
            return result;
        }

        /// <summary>
        /// Returns all Features of a specific ArcGIS product.
        /// </summary>
        /// <param name="prod">Target product.</param>
        private List<ToolStripItem> GetFeatureItems(ArcGISProduct prod) {
            // Returns every item under the product's drop-down, or an empty list for a product
            // without one.
            List<ToolStripItem> result = new List<ToolStripItem>();
            ToolStripDropDownButton product = GetProductDropDownButton(prod);
            if (product != null)
                foreach (ToolStripItem feature in product.DropDownItems) {
                    result.Add(feature);
                }
            return result;
        }

        /// <summary>
        /// Returns the buton for a given ArcGIS product.
        /// </summary>
        /// <param name="prod">ArcGIS Product.</param>
        private ToolStripMenuItem GetFeatureProductMenuItem(ArcGISProduct prod) {
            // Maps a product to its feature picker item. Unknown and any other value give null,
            // which callers test before use.
            switch (prod) {
            case ArcGISProduct.Desktop:
                return featureDesktopItem;
            case ArcGISProduct.Server:
                return featureServerItem;
            case ArcGISProduct.Engine:
                return featureEngineItem;
            }
            return null;
        }

        /// <summary>
        /// Looks for a matching product which has Features.
        /// </summary>
        /// <param name="prod">ArcGIS product.</param>
        private ToolStripDropDownButton GetProductDropDownButton(ArcGISProduct prod) {
            // Maps a product to the drop-down holding its features. It is null for products
            // without one.
            switch (prod) {
            case ArcGISProduct.Desktop:
                return desktopToolStripDropDownButton;
            case ArcGISProduct.Engine:
                return engineToolStripDropDownButton;
            case ArcGISProduct.Server:
                return serverToolStripDropDownButton;
            }
            return null;
        }

        /// <summary>
        /// Add a list of SDK Features for viewing in the tool strip submenu.
        /// </summary>
        /// <param name="featAssemList">List of features with relative path information.</param>
        private void AddProductMenuItems(ArcGISProduct prod, SortedList<string, StringCollection> featAssemList) {
            // The menu text is the bare feature name, while Name gets the product prefix so the
            // same feature under two products stays distinct. For example, Engine with "(Core)"
            // gives Name "Engine (Core)". The Tag holds the feature's relative paths, and keys
            // arrive sorted, so the menu is alphabetical.
            ToolStripDropDownButton product = GetProductDropDownButton(prod);
            if (product != null) {
                foreach (string feature in featAssemList.Keys) {
                    ToolStripMenuItem item = (ToolStripMenuItem)product.DropDownItems.Add(feature);
                    item.Name = string.Format("{0} {1}", prod, feature);
                    item.Tag = featAssemList[feature];
                    item.CheckOnClick = true;
                }
            }
        }

        /// <summary>
        /// Handles ToolstripItem clicked event from selecting SDK features.
        /// </summary>
        private void featureDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            // ItemClicked fires before CheckOnClick flips the check mark, so Checked still shows
            // the old state and its inverse is the new one. Checking adds the feature's group;
            // unchecking removes it.
            ToolStripMenuItem item = (ToolStripMenuItem)e.ClickedItem;
            bool toBeChecked = !item.Checked;
            if (toBeChecked)
                AddFeatureToView(tvwAssems, item.Name, item.Tag as StringCollection);
            else
                RemoveFeatureFromView(tvwAssems, item.Name);
        }

        /// <summary>
        /// Disables every other product's picker item and its drop-down, and enables only the given
        /// product's item. It does not check the item; FillReferenceInfo does that.
        /// </summary>
        private void SetActiveFeatureProduct(ArcGISProduct prod) {
            // disable other product items that contains a subset of features
            foreach (ArcGISProduct product in Enum.GetValues(typeof(ArcGISProduct))) {
                ToolStripMenuItem prodItem = GetFeatureProductMenuItem(product);
                if (prodItem != null) {
                    if (product != prod) {
                        ToolStripDropDownButton prodDrop = GetProductDropDownButton(product);
                        if (prodDrop != null) 
                            prodDrop.Enabled = false;
                        prodItem.Enabled = false;
                    }
                    else
                        prodItem.Enabled = true;
                }
            }
        }

        #region TreeView NodeChange Methods
        /// <summary>
        /// Adds new nodes into the TreeView.
        /// </summary>
        /// <param name="tvw">TreeView container</param>
        /// <param name="feature">Group name.</param>
        /// <param name="assems">Collection of string with relative path.</param>
        private void AddFeatureToView(TreeView tvw, string feature, StringCollection assems) {
            // The feature's Name, for example "Desktop ArcMap", becomes the group name. An empty
            // or null collection adds nothing, not even an empty group.
            if (assems != null && assems.Count > 0) {
                string[] arr = new string[assems.Count];
                assems.CopyTo(arr, 0);
                AddAssemblyItems(tvw, feature, new List<string>(arr));
            }
        }

        /// <summary>
        /// Removes nodes from the TreeView.
        /// </summary>
        /// <param name="tvw">TreeView container</param>
        /// <param name="feature">Target Group name</param>
        private void RemoveFeatureFromView(TreeView tvw, string feature) {
            // In grouped view the feature's header node and its leaves are removed by Name. In
            // flat view the remaining nodes are pruned to those still backed by another feature.
            // If nothing else is backed, RemoveAssemblyItems clears the whole tree.
            bool isGroup = IsShowGroup(tvw);
            if (isGroup) {
                TreeNode[] nodes = tvw.Nodes.Find(feature, false);
                foreach (TreeNode node in nodes)
                    node.Remove();
            }
            else {
                StringCollection eligibleAssems = new StringCollection();
                // In the flat view, nodes are kept only if they belong to features that are still
                // checked and enabled, as looked up through enabled drop-downs. The feature being
                // removed is still checked while its click is handled, so it is passed over.
                foreach (string featName in SelectedFeatures(false)) {
                    ToolStripItem item = GetFeatureItem(featName);
                    if (item != null && item.Tag != null && featName != feature) {
                        StringCollection assems = item.Tag as StringCollection;
                        foreach (string assm in assems) eligibleAssems.Add(assm);
                    }
                }
                RemoveAssemblyItems(tvw, eligibleAssems);
            }
        }

        /// <summary>
        /// Rebuild the Assembly TreeView from Features selected.
        /// </summary>
        /// <param name="tvw">Target TreeView</param>
        private void UpdateFeatureViewFromScratch(TreeView tvw) {
            // Recomputes each product drop-down's Enabled from its picker item being checked and
            // enabled, then adds the checked features of enabled drop-downs. It does not clear the
            // tree; callers clear it first.
            foreach (ArcGISProduct product in Enum.GetValues(typeof(ArcGISProduct))) {
                ToolStripMenuItem prodItem = GetFeatureProductMenuItem(product);
                ToolStripDropDownButton prodDrop = GetProductDropDownButton(product);
                if (prodDrop != null) {
                    prodDrop.Enabled = (prodItem != null && prodItem.Checked && prodItem.Enabled == true);

                    if (prodDrop.Enabled) {
                        foreach (ToolStripMenuItem feature in prodDrop.DropDownItems) {
                            if (feature.Checked) {
                                AddFeatureToView(tvw, feature.Name, feature.Tag as StringCollection);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Names of checked feature items. With includeAll false, disabled items are
        /// left out; the enabled state of the product drop-down is not considered here.
        /// </summary>
        private List<string> SelectedFeatures(bool includeAll) {
            List<string> result = new List<string>();
            foreach (ArcGISProduct prod in Enum.GetValues(typeof(ArcGISProduct))) {
                foreach (ToolStripItem item in GetFeatureItems(prod)) {
                    if (item is ToolStripMenuItem && ((ToolStripMenuItem)item).Checked) {
                        if (includeAll || item.Enabled) result.Add(item.Name);
                    }
                }
            }
            return result;
        }
        #endregion // Method relationship of TreeView and Feature Products

        #region Building Block Methods
        /// <summary>
        /// Enables only the given product's block picker item and disables the other two.
        /// </summary>
        private void SetActiveBlockProduct(ArcGISProduct prod) {
            foreach (ArcGISProduct product in Enum.GetValues(typeof(ArcGISProduct))) {
                ToolStripMenuItem prodItem = GetBlockProductMenuItem(product);
                if (prodItem != null)
                    prodItem.Enabled = (product == prod);
            }
        }

        /// <summary>
        /// Passes the current checked and unchecked block names to QuickPick. After OK, every block
        /// in its ChangedBlocks list is toggled. Enabled items are clicked so the click handler
        /// updates the tree as CheckOnClick flips them. PerformClick does nothing on a disabled
        /// item, so disabled ones get their check flipped directly and leave the tree unchanged.
        /// </summary>
        private void optionToolStripMenuItem_Click(object sender, EventArgs e) {
            List<string> checkedBlockButtons = new List<string>();
            List<string> uncheckedBlockButtons = new List<string>();
            foreach (ToolStripItem blk in blockDropDown.DropDownItems) {
                if (blk is ToolStripMenuItem && blk.Tag != null && blk.Tag.ToString() == "block") {
                    if (((ToolStripMenuItem)blk).Checked)
                        checkedBlockButtons.Add(blk.Name);
                    else
                        uncheckedBlockButtons.Add(blk.Name);
                }
            }
            QuickPick quickPick = new QuickPick();
            quickPick.CheckBlocks = checkedBlockButtons;
            quickPick.UncheckBlocks = uncheckedBlockButtons;
            if (quickPick.ShowDialog() == DialogResult.OK) {
                List<string> buildingBlocks = quickPick.ChangedBlocks;
                foreach (ToolStripItem blk in blockDropDown.DropDownItems) {
                    if (blk is ToolStripMenuItem && blk.Tag != null && blk.Tag.ToString() == "block" && buildingBlocks.Contains(blk.Name)) {
                        if (blk.Enabled)
                            blk.PerformClick();
                        else
                            ((ToolStripMenuItem)blk).Checked = !((ToolStripMenuItem)blk).Checked;
                    }
                }
            }
        }

        /// <summary>
        /// Only block items carry a Tag, so the separator and the Quick Select item are ignored.
        /// Checked still holds the pre-click state: unchecked means the block is being turned on
        /// and its group is added, checked means its group is removed.
        /// </summary>
        private void blockDropDown_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            if (e.ClickedItem.Tag != null && e.ClickedItem is ToolStripMenuItem) {
                ToolStripMenuItem item = (ToolStripMenuItem)e.ClickedItem;
                List<string> groups = new List<string>(1);
                groups.Add(item.Name);
                Dictionary<ArcGISProduct, SortedList<string, StringCollection>> productBlock = (Dictionary<ArcGISProduct, SortedList<string, StringCollection>>)blockDropDown.Tag;
                if (!item.Checked) {
                    AddBlockGroupsToView(tvwAssems, groups, productBlock);
                }
                else {
                    RemoveBlockGroupsFromView(tvwAssems, groups, productBlock);
                }
            }
        }

        /// <summary>
        /// Returns the toolstripmenu for a given ArcGIS product.
        /// </summary>
        /// <param name="prod">Target product.</param>
        private ToolStripMenuItem GetBlockProductMenuItem(ArcGISProduct prod) {
            // Maps a product to its block picker item, or null for a product without one.
            switch (prod) {
            case ArcGISProduct.Desktop:
                return blockDesktopItem;
            case ArcGISProduct.Engine:
                return blockEngineItem;
            case ArcGISProduct.Server:
                return blockServerItem;
            }
            return null;
        }

        /// <summary>
        /// Matches Name among the menu's direct items only and returns the first match, or null
        /// when none exists.
        /// </summary>
        private ToolStripItem GetBlockItem(string blockName) {
            ToolStripItem[] items = blockDropDown.DropDownItems.Find(blockName, false);
            if (items.Length > 0) return items[0];
            return null;
        }

        /// <summary>
        /// Add a list of building blocks for viewing in the tool strip submenu.
        /// </summary>
        /// <param name="blockAssemList">List of building blocks with relative path information.</param>
        private void AddBlockMenuItems(SortedList<string, StringCollection> blockAssemList) {
            // Defaults to items created enabled.
            AddBlockMenuItems(blockAssemList, true);
        }

        /// <summary>
        /// Merges new block names into the menu in sorted order without duplicating blocks that
        /// several products share. Existing ["Analysis","Mapping"] plus new "Geodatabase" sorts to
        /// index 1, so it is inserted between them. The new names are inserted in ascending order,
        /// so each index stays valid. The separator and Quick Select item follow the blocks, so
        /// they keep their place at the end.
        /// </summary>
        private void AddBlockMenuItems(SortedList<string, StringCollection> blockAssemList, bool defaultEnable) {
            // Placed by alphabetical order of IDE tool strip item collection to allow ordered insertion.
            // All existing strip items are put in a list and new blocks are inserted based on the
            // alphabetical order of blocks to be merged.
            List<string> newBlocks = new List<string>();
            newBlocks.AddRange(blockAssemList.Keys);
            List<string> existingBlocks = new List<string>();
            foreach (ToolStripItem member in blockDropDown.DropDownItems) {
                if (member.Tag != null && member.Tag.Equals("block")) {
                    existingBlocks.Add(member.Name);
                    if (newBlocks.Contains(member.Name)) newBlocks.Remove(member.Name);
                }
            }
            foreach (string newBlock in newBlocks) {
                existingBlocks.Add(newBlock);
            }
            existingBlocks.Sort();
            foreach (string newBlock in newBlocks) {
                ToolStripMenuItem block = new ToolStripMenuItem(newBlock);
                block.Name = newBlock;
                block.CheckOnClick = true;
                block.Enabled = defaultEnable;
                block.Tag = "block";
                int index = existingBlocks.IndexOf(newBlock);
                blockDropDown.DropDownItems.Insert(index, block);
            }
        }

        /// <summary>
        /// Enable a list of building blocks for viewing if the block scoped by the product.
        /// </summary>
        /// <param name="prodBlockList">List of building blocks with relative path information.</param>
        private bool EnableBlockByProduct(Dictionary<ArcGISProduct, SortedList<string, StringCollection>> prodBlockList,
                                          ArcGISProduct prod, out List<string> groups) {
            // Enables the given product's block items that were disabled. It returns true, and
            // lists their names, when any of them was already checked, so the caller can add those
            // groups. Blocks that were already enabled are not reported.
            bool isVisible = false;
            groups = new List<string>();
            if (prodBlockList != null && prodBlockList.ContainsKey(prod)) {
                foreach (string newBlock in prodBlockList[prod].Keys) {
                    ToolStripItem[] blocks = blockDropDown.DropDownItems.Find(newBlock, false);
                    foreach (ToolStripItem block in blocks) {
                        if (block.Tag != null && block.Tag.ToString() == "block" && block.Enabled == false) {
                            block.Enabled = true;
                            if (((ToolStripMenuItem)block).Checked) {
                                isVisible = true;
                                groups.Add(block.Name);
                            }
                        }
                    }
                }
            }
            return isVisible;
        }

        /// <summary>
        /// Disable a list of building blocks from viewing that are no longer scoped by the product.
        /// </summary>
        /// <param name="uncheckedProd">Product that has been unchecked.</param>
        /// <param name="checkedProds">Product that are still checked.</param>
        /// <param name="prodBlockList">List of building blocks with relative path information.</param>
        /// <param name="removeGroups">List of removed group names.</param>
        /// <returns>True iff new state alters visible groups.</returns>
        private bool DisableBlockByProduct(ArcGISProduct uncheckedProd, List<ArcGISProduct> checkedProds, Dictionary<ArcGISProduct, SortedList<string, StringCollection>> prodBlockList, out List<string> removeGroups) {
            // Disables the enabled blocks that the unchecked product offers and no still-checked
            // product offers. The ones among them that were checked are reported for removal from
            // the tree. The result is false when the product has no block map.
            removeGroups = new List<string>();
            if (prodBlockList == null || !prodBlockList.ContainsKey(uncheckedProd)) return false;
            List<string> availableBlocks = new List<string>();
            foreach (ToolStripItem block in blockDropDown.DropDownItems) {
                if (block is ToolStripMenuItem && block.Enabled && block.Tag != null && block.Tag.ToString() == "block") {
                    availableBlocks.Add(block.Name);
                }
            }

            foreach (string newBlock in prodBlockList[uncheckedProd].Keys) {
                if (availableBlocks.Contains(newBlock)) {
                    bool isCheckedExist = false;
                    foreach (ArcGISProduct checkedProd in checkedProds) {
                        if (prodBlockList.ContainsKey(checkedProd) && prodBlockList[checkedProd].ContainsKey(newBlock)) {
                            isCheckedExist = true;
                            break;
                        }
                    }
                    if (!isCheckedExist) {
                        ToolStripItem[] blocks = blockDropDown.DropDownItems.Find(newBlock, false);
                        if (blocks.Length > 0) {
                            ToolStripItem block = blocks[0];
                            block.Enabled = false;
                            if (block is ToolStripMenuItem && ((ToolStripMenuItem)block).Checked) removeGroups.Add(newBlock);
                        }
                    }
                }
            }
            return (removeGroups.Count > 0);
        }

        /// <summary>
        /// Rebuild the Assembly TreeView from Building Blocks selected.
        /// </summary>
        /// <param name="tvw">Target TreeView</param>
        private void UpdateBlockViewFromScratch(TreeView tvw) {
            // Takes checked and enabled block items and adds their groups. Only block items have a
            // Tag, which excludes the separator and Quick Select. The tree is not cleared here.
            List<string> blockArray = new List<string>();
            foreach (ToolStripItem block in blockDropDown.DropDownItems) {
                if (block is ToolStripMenuItem && block.Tag != null && ((ToolStripMenuItem)block).Checked && block.Enabled)
                    blockArray.Add(block.Name);
            }
            Dictionary<ArcGISProduct, SortedList<string, StringCollection>> productBlockList = (Dictionary<ArcGISProduct, SortedList<string, StringCollection>>)blockDropDown.Tag;
            AddBlockGroupsToView(tvw, blockArray, productBlockList);
        }

        /// <summary>
        /// Adds new nodes into the TreeView.
        /// </summary>
        /// <param name="tvw">TreeView container</param>
        /// <param name="groups">Group names to be added.</param>
        /// <param name="prodBlockList">Container of building block containing assemblies by relative path.</param>
        private void AddBlockGroupsToView(TreeView tvw, List<string> groups, Dictionary<ArcGISProduct, SortedList<string, StringCollection>> prodBlockList) {
            // Each group's assemblies are the union over all checked and enabled block products.
            // For example, "Mapping" with Desktop {a,b} and Engine {b,c} yields a, b, c.
            List<ArcGISProduct> activeProds = new List<ArcGISProduct>(3);
            foreach (ArcGISProduct prod in Enum.GetValues(typeof(ArcGISProduct))) {
                ToolStripMenuItem item = GetBlockProductMenuItem(prod);
                if (item != null && item.Checked && item.Enabled)
                    activeProds.Add(prod);
            }
            foreach (string group in groups) { // [Building Block, [Assemblies]
                List<string> newAssms = new List<string>();
                foreach (ArcGISProduct prod in activeProds) {
                    if (prodBlockList.ContainsKey(prod) && prodBlockList[prod].ContainsKey(group)) {
                        foreach (string assm in prodBlockList[prod][group]) {
                            if (!newAssms.Contains(assm)) newAssms.Add(assm);
                        }
                    }
                }
                AddAssemblyItems(tvw, group, newAssms);
            }
        }

        /// <summary>
        /// Update Building Blocks due to new ArcGIS product selected.
        /// </summary>
        /// <param name="tvw">Target TreeView</param>
        /// <param name="prodBlockList">Mapping table of Building Blocks by Product</param>
        /// <param name="append">true = BlockDrop's clicked is false>true; false = BlockDrop checked is false.</param>
        private void UpdateBlockGroups(TreeView tvw, Dictionary<ArcGISProduct, SortedList<string, StringCollection>> prodBlockList, bool append) {
            // The append mode re-adds every selected block's assemblies from all active products.
            // The other mode collects that same set and removes every tree node outside it. The
            // caller sets the product's check state first, so the active list already reflects the
            // change.
            List<ArcGISProduct> activeProds = new List<ArcGISProduct>(3);
            foreach (ArcGISProduct prod in Enum.GetValues(typeof(ArcGISProduct))) {
                ToolStripMenuItem item = GetBlockProductMenuItem(prod);
                if (item != null && item.Checked && item.Enabled) activeProds.Add(prod);
            }
            List<string> selectedBlocks = SelectedBlocks(false); // all eligible
            if (append) {
                foreach (string block in selectedBlocks) { // [Building Block, [Assemblies]
                    List<string> newAssms = new List<string>();
                    foreach (ArcGISProduct prod in activeProds) {
                        if (prodBlockList.ContainsKey(prod) && prodBlockList[prod].ContainsKey(block)) {
                            foreach (string assm in prodBlockList[prod][block]) {
                                if (!newAssms.Contains(assm)) newAssms.Add(assm);
                            }
                        }
                    }
                    AddAssemblyItems(tvw, block, newAssms);
                }
            }
            else {
                // Assemblies of all remaining selected blocks form the set to keep. An empty set
                // makes RemoveAssemblyItems clear the tree.
                StringCollection newAssms = new StringCollection();
                foreach (string block in selectedBlocks) {
                    foreach (ArcGISProduct prod in activeProds) {
                        if (prodBlockList.ContainsKey(prod) && prodBlockList[prod].ContainsKey(block)) {
                            int asmCount = prodBlockList[prod][block].Count;
                            if (asmCount > 0) {
                                string[] asmArr = new string[asmCount];
                                prodBlockList[prod][block].CopyTo(asmArr, 0);
                                newAssms.AddRange(asmArr);
                            }
                        }
                    }
                }
                RemoveAssemblyItems(tvw, newAssms);
            }
        }

        /// <summary>
        /// Retrieve block names of selected ItemMenu.
        /// </summary>
        /// <param name="includeAll">switch to include only enabled Building Blocks or all.</param>
        private List<string> SelectedBlocks(bool includeAll) {
            // Returns the Names of checked block items. With includeAll false, disabled items are
            // left out.
            List<string> result = new List<string>();
            foreach (ToolStripItem item in blockDropDown.DropDownItems) {
                if (item is ToolStripMenuItem && item.Tag != null && item.Tag.ToString() == "block") {
                    if (((ToolStripMenuItem)item).Checked) {
                        if (includeAll || item.Enabled) result.Add(item.Name);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes list of nodes from the TreeView.
        /// </summary>
        /// <param name="tvw">TreeView container</param>
        /// <param name="groups">Retired group names.</param>
        /// <param name="prodBlockList">Container of building block containing assemblies by relative path.</param>
        private void RemoveBlockGroupsFromView(TreeView tvw, List<string> groups, Dictionary<ArcGISProduct, SortedList<string, StringCollection>> prodBlockList) {
            // In grouped view the matching headers are removed with their leaves; they are
            // collected first so the root collection is not changed while being enumerated. In
            // flat view, nodes are kept only when another selected block from an active product
            // still provides them.
            bool isGroup = IsShowGroup(tvw);
            if (isGroup) {
                List<TreeNode> liveNodes = new List<TreeNode>();
                foreach (TreeNode node in tvw.Nodes) {
                    if (groups.Contains(node.Name)) liveNodes.Add(node);
                }
                foreach (TreeNode node in liveNodes) {
                    RemoveGroup(node);
                }
            }
            else {
                List<ArcGISProduct> activeProds = new List<ArcGISProduct>(3);
                foreach (ArcGISProduct prod in Enum.GetValues(typeof(ArcGISProduct))) {
                    ToolStripMenuItem item = GetBlockProductMenuItem(prod);
                    if (item != null && item.Checked && item.Enabled)
                        activeProds.Add(prod);
                }
                StringCollection eligibleAssems = new StringCollection();
                // The retired blocks may still be checked while their click is handled.
                foreach (string block in SelectedBlocks(false)) {
                    if (groups.Contains(block)) continue;
                    foreach (ArcGISProduct prod in activeProds) {
                        if (prodBlockList.ContainsKey(prod) && prodBlockList[prod].ContainsKey(block)) {
                            int asmCount = prodBlockList[prod][block].Count;
                            if (asmCount > 0) {
                                string[] asmArr = new string[asmCount];
                                prodBlockList[prod][block].CopyTo(asmArr, 0);
                                eligibleAssems.AddRange(asmArr);
                            }
                        }
                    }
                }
                RemoveAssemblyItems(tvw, eligibleAssems);
            }
        }
        #endregion
        #endregion

        #region Products
        /// <summary>
        /// Combo box product selected index changed event. Refresh assembly list based on product.
        /// </summary>
        private void stripCboProducts_SelectedIndexChanged(object sender, EventArgs e) {
            // Every change of product selection rebuilds the tree, including the automatic first
            // selection below.
            UpdateProductViewFromScratch(tvwAssems);
        }

        /// <summary>
        /// Rebuild the Assembly TreeView from ArcGIS product selected.
        /// </summary>
        /// <param name="tvw">Target TreeView</param>
        private void UpdateProductViewFromScratch(TreeView tvw) {
            // With nothing selected, selecting "All" raises SelectedIndexChanged, which calls this
            // method again to fill the tree. This call then returns without filling anything.
            if (stripCboProducts.SelectedIndex == -1) {
                if (stripCboProducts.Items.Count > 0)
                    stripCboProducts.SelectedIndex = 0;
                return;
            }
            tvw.Nodes.Clear();
            SortedList<string, List<string>> sList = (SortedList<string, List<string>>)stripCboProducts.Tag;
            // "All" adds one group per product. In flat view the groups merge into one list, and
            // each file name appears only once.
            if (stripCboProducts.SelectedIndex == 0) { // Product ALL item
                foreach (KeyValuePair<string, List<string>> group in sList) {
                    AddAssemblyItems(tvw, group.Key, group.Value);
                }
            }
            else {
                string groupName = stripCboProducts.SelectedItem.ToString();
                AddAssemblyItems(tvw, groupName, sList[groupName]);
            }
        }
        #endregion

        #region TreeView Operations
        /// <summary>
        /// Adds new nodes into the TreeView.
        /// </summary>
        /// <param name="tvw">TreeView container</param>
        /// <param name="group">Group name.</param>
        /// <param name="assems">List of namespaces.</param>
        private void AddAssemblyItems(TreeView tvw, string group, List<string> assems) {
            // Inserts assemblies in sorted position. In grouped view the named header is found or
            // created first. Leaves are deduplicated by Text, the file name, not by path, so the
            // first relative path added for a file wins within a group. In flat view the dedup
            // spans the whole tree.
            TreeNodeCollection activeGroup = null;
            bool isGroup = IsShowGroup(tvw);

            List<string> existingGroups = new List<string>();
            if (isGroup) {

                TreeNode groupNode = null;
                // The scan stops at a match. When no header matches, every root name has been
                // collected, so the sorted list gives the insertion index for the new header. For
                // example, "Engine" among "Desktop","Server" goes to index 1. This relies on
                // existing roots already being in sorted order.
                foreach (TreeNode node in tvw.Nodes) {
                    existingGroups.Add(node.Name);
                    if (node.Name == group) {
                        groupNode = node; break;
                    }
                }
                if (groupNode == null) {
                    existingGroups.Add(group);
                    existingGroups.Sort();
                    groupNode = new TreeNode(group);
                    groupNode.Name = group;
                    groupNode.BackColor = SystemColors.Info;
                    groupNode.SelectedImageIndex = groupNode.ImageIndex = groupNode.StateImageIndex = 0;
                    int index = existingGroups.IndexOf(group);
                    tvw.Nodes.Insert(index, groupNode);
                }
                activeGroup = groupNode.Nodes;
            }
            else {
                activeGroup = tvw.Nodes;
            }
            List<string> existingAssems = new List<string>();
            foreach (TreeNode node in activeGroup) {
                existingAssems.Add(node.Text);
            }
            existingAssems.Sort();

            // One Font object is shared by all leaves added in this call, and it keeps them
            // regular under the bold grouped-view tree font.
            Font nodeFont = new Font(Font, FontStyle.Regular);
            // avoids matching the same file item [Text] in the TreeView
            foreach (string assm in assems) {
                string assmName = Path.GetFileName(assm);

                if (!existingAssems.Contains(assmName)) {
                    existingAssems.Add(assmName);
                    existingAssems.Sort();   // avoids matching the same file item [Text] in the TreeView
                    TreeNode assemblyNode = new TreeNode(assmName);
                    assemblyNode.Name = assm;
                    assemblyNode.NodeFont = nodeFont;
                    // The Name keeps the relative path, which Add resolves later. The icon shows
                    // whether the file name is already a project reference.
                    assemblyNode.ImageIndex = assemblyNode.SelectedImageIndex = assemblyNode.StateImageIndex = (m_projReferences.Contains(assmName) ? 1 : 0);
                    int index = existingAssems.IndexOf(assmName);
                    activeGroup.Insert(index, assemblyNode);
                }
            }
        }


        /// <summary>
        /// Removes list of nodes from the TreeView.
        /// </summary>
        /// <param name="tvw">TreeView container</param>
        /// <param name="eligibleAssems">All eligible namespaces</param>
        private void RemoveAssemblyItems(TreeView tvw, StringCollection eligibleAssems) {
            // Keeps only nodes whose Name (relative path) is in the set. In grouped view this is
            // checked in every group, and the headers stay even if emptied. Nodes are gathered
            // before removal so no collection is changed during enumeration. An empty set instead
            // clears everything, headers included.
            if (eligibleAssems.Count > 0) {
                List<TreeNode> removeAssems = new List<TreeNode>();
                if (IsShowGroup(tvw)) {

                    foreach (TreeNode node in tvw.Nodes) {
                        foreach (TreeNode childnode in node.Nodes) {
                            if (!eligibleAssems.Contains(childnode.Name))
                                removeAssems.Add(childnode);
                        }
                    }
                }
                else {
                    foreach (TreeNode node in tvw.Nodes) {
                        if (!eligibleAssems.Contains(node.Name)) removeAssems.Add(node);
                    }

                }
                foreach (TreeNode node in removeAssems) {
                    node.Remove();
                }
            }
            else {
                tvw.Nodes.Clear();
            }
        }

        /// <summary>
        /// Remove a group node with its items.
        /// </summary>
        /// <param name="groupNode">group to be removed</param>
        private void RemoveGroup(TreeNode groupNode) {
            // Clears the children before detaching the header.
            groupNode.Nodes.Clear();
            groupNode.Remove();
        }

        /// <summary>
        /// Add only counts selections inside expanded groups. Collapsing a group therefore disables
        /// Add unless a selected leaf sits in another group that is still expanded.
        /// </summary>
        private void tvwAssems_AfterCollapse(object sender, TreeViewEventArgs e) {
            if (btnAdd.Enabled) {
                // If there are other selected item under the group, leave "Add" button enabled.
                foreach (TreeNode node in tvwAssems.SelectedNodes) {
                    if (node.Parent != null && node.Parent != e.Node && node.Parent.IsExpanded) {
                        return;
                    }
                }
                btnAdd.Enabled = false;
            }
        }

        /// <summary>
        /// Expanding a group that contains a selected leaf makes that selection addable again.
        /// </summary>
        private void tvwAssems_AfterExpand(object sender, TreeViewEventArgs e) {
            if (!btnAdd.Enabled) {
                foreach (TreeNode node in tvwAssems.SelectedNodes) {
                    if (node.Parent != null && node.Parent == e.Node) {
                        btnAdd.Enabled = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Leaf selections, or any node in flat view, toggle Add directly. On deselection, Add
        /// stays on if another selected leaf sits in an expanded group. Selecting a header triggers
        /// a rescan for addable leaves.
        /// </summary>
        private void tvwAssems_AfterSelect(object sender, TreeViewEventArgs e) {
            // enable Add/Cancel buttons per click.
            bool isGroup = IsShowGroup((sender as TreeView));
            if (!isGroup || e.Node.Level == 1) {
                if (e.Node.IsSelected) {
                    btnAdd.Enabled = true;
                }
                else {
                    btnAdd.Enabled = false;
                    // If there are other selected item under the group, leave "Add" button enabled.
                    foreach (TreeNode node in tvwAssems.SelectedNodes) {
                        if (node.Level == 1 && node.Parent.IsExpanded) {
                            btnAdd.Enabled = true;
                            break;
                        }
                    }
                }
            }
            else {
                RefreshAddButtonEnable(true);
            }
        }

        /// <summary>
        /// Only left double-clicks on leaves, or any node in flat view, trigger Add. Add works on
        /// the tree's SelectedNodes, not on the node passed as sender.
        /// </summary>
        private void tvwAssems_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e) {
            if (e.Button != MouseButtons.Left) return;
            bool isGroup = IsShowGroup((sender as TreeView));
            if (!isGroup || e.Node.Level == 1)
                btnAdd_Click(e.Node, new EventArgs());
        }
        #endregion

        #region Assembly Select/Unselect
        /// <summary>
        /// Moves the selected leaves into the list. In grouped view only leaves under expanded
        /// groups count. Each node is first looked up in the item cache; a new item is resolved to
        /// a full path and, when a project is set, namespaces. An item already shown is not added
        /// twice. The selection is then cleared and Add disabled.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e) {
            bool isGroup = IsShowGroup(tvwAssems);
            foreach (TreeNode node in tvwAssems.SelectedNodes) {
                if (!isGroup || node.Level == 1 && node.Parent.IsExpanded) {
                    m_searchName = node.Name;
                    ListViewItem match = m_selItems.Find(MatchItemsWithName);
                    if (match == null) {
                        string fullPath;
                        match = new ListViewItem(); // the name of assembly file
                        // Name becomes the resolved full path, or the raw node Name when the file
                        // is missing. SubItems[1] holds the file name that ReferencingProject and
                        // the sorter use.
                        match.Tag = ResolveAssembly(node.Name, m_discoverNamespace, out fullPath); // retrieves file namespaces
                        match.Name = fullPath;
                        match.SubItems.Add(node.Text);
                        if (File.Exists(fullPath)) {
                            match.ImageIndex = node.ImageIndex;// "New" or Existing icon based off affiliation with references.
                        }
                        else {
                            match.ImageIndex = 2; // "Assembly not found" icon
                        }
                        m_selItems.Add(match);
                    }
                    // A null ListView means the cached item is not in any list. Re-adding an
                    // assembly already listed does nothing.
                    if (match.ListView == null) lvwSelected.Items.Add(match); // Add item from the collection if doesn't exist.
                }
            }
            tvwAssems.SelectedNodes = new List<TreeNode>();
            tvwAssems.SelectedNode = null;
            btnAdd.Enabled = false;
        }

        /// <summary>
        /// Also wired to the list's double-click. Removing the first selected item repeatedly until
        /// none remain avoids changing the selection collection while looping over it.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e) {
            if (btnRemove.Visible) {
                while (lvwSelected.SelectedIndices.Count > 0) {
                    lvwSelected.SelectedItems[0].Remove();
                }
            }
        }

        /// <summary>
        /// Remove is available only while the list has a selection.
        /// </summary>
        private void lvwSelected_SelectedIndexChanged(object sender, EventArgs e) {
            btnRemove.Enabled = (lvwSelected.SelectedIndices.Count > 0);
        }
        #endregion

        #region Get Information Methods
        /// <summary>
        /// Wraps a name into an XPath predicate, so "ArcMap" becomes "Feature[. = 'ArcMap']".
        /// </summary>
        private string PadStringFeature(string s) {
            return string.Format("Feature[. = '{0}']", s);
        }
        /// <summary>
        /// Same as PadStringFeature but for Block elements.
        /// </summary>
        private string PadStringBlock(string s) {
            return string.Format("Block[. = '{0}']", s);
        }
        /// <summary>
        /// Retrieves features and the associated assemblies used to class SDK product.
        /// </summary>
        /// <param name="xmlAssem"></param>
        /// <param name="prod"></param>
        /// <returns>features containing relative assembly paths.</returns>
        private SortedList<string, StringCollection> GetFeatures(XmlDocument xmlAssem, ArcGISProduct prod) {
            // An empty filter returns every feature of the product.
            return GetFeatures(xmlAssem, prod, string.Empty);
        }

        /// <summary>
        /// Retrieves features and the associated assemblies based on product and a specific feature.
        /// </summary>
        /// <param name="xmlAssem"></param>
        /// <param name="prod"></param>
        /// <param name="feature"></param>
        /// <returns>features containing relative assembly paths.</returns>
        private SortedList<string, StringCollection> GetFeatures(XmlDocument xmlAssem, ArcGISProduct prod, string feature) {
            // Maps feature names to unique relative paths for one product. Each product Features
            // element is traced to its Assembly. An assembly without Feature children, when
            // unfiltered, falls into a "(Core)" or "Extension" pseudo-feature taken from the
            // Features isExtension flag. A Feature's own isExtension overrides that flag. For
            // example, "Spatial" under an extension becomes "Spatial Extension". Assemblies not
            // installed are skipped.
            SortedList<string, StringCollection> result = new SortedList<string, StringCollection>();
            string xPath = "//ArcGISAssemblies/Assembly/Products/" + prod.ToString() + "/Features";
            XmlNodeList assems = xmlAssem.DocumentElement.SelectNodes(xPath);
            // Allover Matched feature (based on call from GetFeatures(xmlAssem, prod))
            string xPathFeature = "descendant::Feature";
            bool isFilterFeature = false;
            if (feature != null && feature.Trim() != string.Empty) { // only specific feature
                isFilterFeature = true;
                xPathFeature += "[. = '" + feature + "']";
            }

            foreach (XmlNode feat in assems) {
                XmlNode parentAssem = feat.SelectSingleNode("ancestor::Assembly[1]");
                if (parentAssem != null && parentAssem.Attributes["Name"] != null) {
                    string assm = AssemblyRelativePath(parentAssem);
                    if (assm == string.Empty) continue;

                    // gets unique isExtension element
                    StringCollection completeFeatures = new StringCollection();
                    XmlAttribute extAttr = feat.Attributes["isExtension"];
                    // bool.Parse accepts only "True" or "False" text, ignoring case, and throws on
                    // anything else.
                    bool allIsExtension = (extAttr != null && bool.Parse(extAttr.Value));
                    XmlNodeList allMatchedFeatures = feat.SelectNodes(xPathFeature);
                    if (!isFilterFeature && allMatchedFeatures.Count == 0) {
                        string namePost = (allIsExtension) ? "Extension" : "(Core)";
                        if (!completeFeatures.Contains(namePost))
                            completeFeatures.Add(namePost);
                    }
                    else {
                        // add individual Feature tags one at a time
                        foreach (XmlNode individualFeat in allMatchedFeatures) {
                            XmlAttribute extIndAttr = individualFeat.Attributes["isExtension"];
                            bool isExtension = (extIndAttr == null) ? allIsExtension : bool.Parse(extIndAttr.Value);
                            string name = individualFeat.InnerText;
                            if (isExtension) name += " Extension";
                            if (!completeFeatures.Contains(name))
                                completeFeatures.Add(name);
                        }
                    }

                    foreach (string name in completeFeatures) {
                        // adds the assembly to an existing or new Feature product
                        if (result.ContainsKey(name)) {
                            StringCollection assems1 = result[name];
                            if (!assems1.Contains(assm)) assems1.Add(assm);
                        }
                        else {
                            StringCollection assems1 = new StringCollection();
                            assems1.Add(assm);
                            result.Add(name, assems1);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Retrieves the assemblies of the features that are checked per product.
        /// </summary>
        /// <param name="doc"></param>
        private List<string> GetSelectedFeatureAssemblies(XmlDocument doc) {
            // Uses each checked feature's menu Text, which is the bare feature name, to query the
            // catalogue per enabled product. The union of resulting relative paths is returned
            // without duplicates.
            List<string> result = new List<string>();
            foreach (ArcGISProduct prod in Enum.GetValues(typeof(ArcGISProduct))) {
                ToolStripDropDownButton product = GetProductDropDownButton(prod);
                if (product != null && product.Enabled) {
                    List<string> features = new List<string>();
                    foreach (ToolStripMenuItem feature in product.DropDownItems) {
                        if (feature.Checked)
                            features.Add(feature.Text);
                    }
                    foreach (string curAssm in GetAssembliesByFeatures(doc, prod, features)) {
                        if (!result.Contains(curAssm)) result.Add(curAssm);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Retrieves assemblies based on list of features.
        /// </summary>
        /// <param name="xmlAssem"></param>
        /// <param name="prod"></param>
        private List<string> GetAssembliesByFeatures(XmlDocument xmlAssem, ArcGISProduct prod, List<string> features) {
            // Builds one XPath ORing all feature names. For Desktop with ["ArcMap","ArcCatalog"]
            // it becomes "//ArcGISAssemblies/Assembly[Products/Desktop/Features[Feature[. =
            // 'ArcMap'] or Feature[. = 'ArcCatalog']]]".
            List<string> result = new List<string>();
            string xpath = "//ArcGISAssemblies/Assembly[Products/" + prod.ToString() + "/Features[{0}]]";
            List<string> paddedArray = features.ConvertAll(new Converter<string, string>(PadStringFeature));
            string padString = string.Join(" or ", paddedArray.ToArray());
            xpath = string.Format(xpath, padString);
            XmlNodeList assems = xmlAssem.DocumentElement.SelectNodes(xpath);
            foreach (XmlNode lstFeat in assems) {
                string rel = AssemblyRelativePath(lstFeat);
                if (rel == string.Empty) continue;
                if (!result.Contains(rel))
                    result.Add(rel);
            }
            return result;
        }

        /// <summary>
        /// Like GetAssembliesByFeatures, but matches assemblies that list the product and any of
        /// the blocks. For example, "Products/Desktop and Blocks[Block[. = 'Mapping']]".
        /// </summary>
        private List<string> GetAssembliesByBlocks(XmlDocument xmlAssem, ArcGISProduct prod, List<string> blocks) {
            List<string> result = new List<string>();
            string xpath = "//ArcGISAssemblies/Assembly[Products/" + prod.ToString() + " and Blocks[{0}]]";
            List<string> paddedArray = blocks.ConvertAll(new Converter<string, string>(PadStringBlock));
            string padString = string.Join(" or ", paddedArray.ToArray());
            xpath = string.Format(xpath, padString);
            XmlNodeList assems = xmlAssem.DocumentElement.SelectNodes(xpath);
            foreach (XmlNode lstblock in assems) {
                string rel = AssemblyRelativePath(lstblock);
                if (rel == string.Empty) continue;
                if (!result.Contains(rel))
                    result.Add(rel);
            }
            return result;
        }

        /// <summary>
        /// Selects Blocks elements that have Block children, whose assembly lists the feature under
        /// the product. Every Block name of such an assembly maps to its relative path. Assemblies
        /// not installed are skipped.
        /// </summary>
        private SortedList<string, StringCollection> GetBlocksByFeature(XmlDocument xmlAssem, ArcGISProduct prod, string feature) {
            SortedList<string, StringCollection> result = new SortedList<string, StringCollection>();
            string xPath = "//ArcGISAssemblies/Assembly/Blocks[Block][../Products/" + prod.ToString() + "/Features/Feature[.='" + feature + "']]";
            XmlNodeList assems = xmlAssem.DocumentElement.SelectNodes(xPath);
            foreach (XmlNode assm in assems) {
                // collects information on [ Block.InnerText = @relPath ]
                XmlNode parentAssem = assm.SelectSingleNode("ancestor::Assembly[1]");
                if (parentAssem != null && parentAssem.Attributes["Name"] != null) { // should NOT happen if schema and code is validated.
                    string assmRel = AssemblyRelativePath(parentAssem);
                    if (assmRel == string.Empty) continue;
                    XmlNodeList names = assm.SelectNodes("descendant::Block");

                    foreach (XmlNode group in names) {
                        string name = group.InnerText;
                        // adds an assembly ref to an existing or new Building Block
                        if (result.ContainsKey(name)) {
                            StringCollection assems1 = result[name];
                            if (!assems1.Contains(assmRel)) assems1.Add(assmRel);
                        }
                        else {
                            StringCollection assems1 = new StringCollection();
                            assems1.Add(assmRel);
                            result.Add(name, assems1);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Retrieves building block and the associated assemblies used to class SDK product.
        /// </summary>
        /// <param name="xmlAssem"></param>
        /// <param name="prod"></param>
        private SortedList<string, StringCollection> GetBlocks(XmlDocument xmlAssem, ArcGISProduct prod) {
            // An empty block name returns every block the product's assemblies belong to.
            return GetBlocks(xmlAssem, prod, string.Empty);
        }

        /// <summary>
        /// Retrieves building blocks and the associated assemblies based on product and a specific block.
        /// </summary>
        /// <param name="xmlAssem"></param>
        /// <param name="prod"></param>
        /// <param name="block"></param>
        private SortedList<string, StringCollection> GetBlocks(XmlDocument xmlAssem, ArcGISProduct prod, string block) {
            // Maps block names to unique relative paths. Only Blocks elements whose assembly lists
            // the product are considered, optionally narrowed to one block name. Assemblies not
            // installed are skipped.
            SortedList<string, StringCollection> result = new SortedList<string, StringCollection>();
            // Assembly/Blocks[../Products/Engine] : RETURNS Building Blocks that contain assemblies in Namespace Blocks scoped by the product namespace.
            string xPath = "//ArcGISAssemblies/Assembly/Blocks[../Products/" + prod.ToString() + "]";
            XmlNodeList assems = xmlAssem.DocumentElement.SelectNodes(xPath);
            // Allover Matched Block (based on call from GetBlocks(xmlAssem, prod))
            string xPathBlock = "descendant::Block";
            if (block != null && block.Trim() != string.Empty) { // only specific block
                xPathBlock += "[. = '" + block + "']";
            }
            foreach (XmlNode blocks in assems) {
                // collects information on [ Block.InnerText = @relPath ]
                XmlNode parentAssem = blocks.SelectSingleNode("ancestor::Assembly[1]");
                if (parentAssem != null && parentAssem.Attributes["Name"] != null) { // should NOT happen if schema and code is validated.
                    string assmRel = AssemblyRelativePath(parentAssem);
                    if (assmRel == string.Empty) continue;
                    StringCollection completeBlocks = new StringCollection();
                    XmlNodeList allMatchedBlocks = blocks.SelectNodes(xPathBlock);
                    if (allMatchedBlocks.Count > 0) {
                        foreach (XmlNode individualBlock in allMatchedBlocks) {
                            string name = individualBlock.InnerText;
                            if (!completeBlocks.Contains(name))
                                completeBlocks.Add(name);
                        }
                    }

                    foreach (string name in completeBlocks) {
                        // adds an assembly ref to an existing or new Building Block
                        if (result.ContainsKey(name)) {
                            StringCollection assems1 = result[name];
                            if (!assems1.Contains(assmRel)) assems1.Add(assmRel);
                        }
                        else {
                            StringCollection assems1 = new StringCollection();
                            assems1.Add(assmRel);
                            result.Add(name, assems1);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns namespace of each ArcGIS assemmblies that Compatible with the specific product.
        /// </summary>
        /// <param name="xmlAssem">Container of xml information.</param>
        /// <param name="prod">Product specific namespace is is not "All"</param>
        /// <returns>list of ArcGIS namespaces.</returns>
        private List<string> GetProductAssemblies(XmlDocument xmlAssem, ArcGISProduct prod) {
            // Delegates with the product's enum name, which is also its element name in the
            // catalogue.
            return GetProductAssemblies(xmlAssem, prod.ToString());
        }
        /// <summary>
        /// Returns namespace of each ArcGIS assemmblies that Compatible with the specific product and feature.
        /// </summary>
        /// <param name="xmlAssem">Container of xml information.</param>
        /// <param name="prod">Target Product</param>
        /// <param name="feat">Target Feature</param>
        private List<string> GetProductAssemblies(XmlDocument xmlAssem, ArcGISProduct prod, string feat) {
            // Delegates with the product's enum name and the feature text.
            return GetProductAssemblies(xmlAssem, prod.ToString(), feat);
        }
        /// <summary>
        /// Returns relative paths of installed assemblies listing the product, in document order
        /// and without deduplication.
        /// </summary>
        private List<string> GetProductAssemblies(XmlDocument xmlAssem, string prod) {
            List<string> result = new List<string>();
            string xPath = "//ArcGISAssemblies/Assembly[Products/" + prod + "]";
            XmlNodeList list = xmlAssem.DocumentElement.SelectNodes(xPath);
            foreach (XmlNode assembNode in list) {
                string relPath = AssemblyRelativePath(assembNode);
                if (relPath != string.Empty) result.Add(relPath);
            }
            return result;
        }
        /// <summary>
        /// Like the product-only overload, but requires a Feature whose text equals feat exactly.
        /// </summary>
        private List<string> GetProductAssemblies(XmlDocument xmlAssem, string prod, string feat) {
            List<string> result = new List<string>();
            string xPath = "//ArcGISAssemblies/Assembly[Products/" + prod + "/Features/Feature[. = '" + feat + "']]";
            XmlNodeList list = xmlAssem.DocumentElement.SelectNodes(xPath);
            foreach (XmlNode assembNode in list) {
                string relPath = AssemblyRelativePath(assembNode);
                if (relPath != string.Empty) result.Add(relPath);
            }
            return result;
        }

        /// <summary>
        /// Matches assemblies that have a Features element under any product.
        /// </summary>
        private List<string> GetProductAssemblies(XmlDocument xmlAssem) {
            List<string> result = new List<string>();
            string xPath = "//ArcGISAssemblies/Assembly[Products//Features]";
            XmlNodeList list = xmlAssem.DocumentElement.SelectNodes(xPath);
            foreach (XmlNode assembNode in list) {
                string relPath = AssemblyRelativePath(assembNode);
                if (relPath != string.Empty) result.Add(relPath);
            }
            return result;
        }

        /// <summary>
        /// Reads the catalogue Name and returns it only when a DLL of that name was found at
        /// startup, comparing in lower case. A hintPath is joined in front, so hint "X" with Name
        /// "ESRI.ArcGIS.Carto" gives "X\ESRI.ArcGIS.Carto". Otherwise it returns an empty string,
        /// which every caller skips. The Name attribute must be present.
        /// </summary>
        private string AssemblyRelativePath(XmlNode assemNode) {
            string result = assemNode.Attributes["Name"].Value;
            // Checks against the names that are available in the installation directory.
            if (m_assemblyFiles.Contains(result.ToLower())) {
                XmlAttribute hintPath = assemNode.Attributes["hintPath"];
                if (hintPath != null)
                    result = Path.Combine(hintPath.Value, result);
                return result;
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Replaces designer texts with localized resource strings and matches the tree font to the
        /// grouping mode. It also gives the tree a fresh selection list in place of the one the
        /// designer loaded from resources.
        /// </summary>
        private void ReferencePicker_Load(object sender, EventArgs e) {
            // Assign text from resources
            colSelectedAssembly.Text = ArcGISIntegration.GetResourceString("AddReferenceSelected");
            colPicture.Text = ArcGISIntegration.GetResourceString("AddReferenceType");
            btnAdd.Text = ArcGISIntegration.GetResourceString("ButtonAdd");
            btnRemove.Text = ArcGISIntegration.GetResourceString("ButtonRemove");
            selectAllToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("MenuSelectAll");
            unselectAllToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("MenuUnselectAll");
            selectGroupToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("MenuSelectGroup");
            unselectGroupToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("MenuUnselectGroup");
            removeAllToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("MenuRemoveAll");
            removeNotListedToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("MenuRemoveNonListed");
            autoExpandGroupToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("MenuAutoExpandGroup");
            collapseAllButThisToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("MenuCollapseAllButThisGroup");
            groupButton.ToolTipText = ArcGISIntegration.GetResourceString("ButtonTipCategory");
            alphaButton.ToolTipText = ArcGISIntegration.GetResourceString("ButtonTipAlpha");
            productToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("MenuFilterProducts");
            featureToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("MenuFilterFeatures");
            blockDropDown.Text = blockToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("MenuFilterBlocks");
            statusLabelFilterTitle.Text = ArcGISIntegration.GetResourceString("AddReferenceFilter");

            // Set default tree view state
            if (!groupButton.Checked) {
                tvwAssems.Font = new Font(Font, FontStyle.Regular);
            }
            else {
                tvwAssems.Font = new Font(Font, FontStyle.Bold);
            }

            // Pre-empts selected nodes to avoid unexpected stuff in the buffer.
            tvwAssems.SelectedNodes = new List<TreeNode>();
        }

        /// <summary>
        /// Empties the visible list. The item cache is kept.
        /// </summary>
        private void removeAllToolStripMenuItem_Click(object sender, EventArgs e) {
            lvwSelected.Items.Clear();
            btnRemove.Enabled = false;
        }

        #region Context Menu TreeView Options
        /// <summary>
        /// Runs as the context menu opens. It records the node under the mouse, shows the group
        /// items only in grouped view, and enables select and unselect group only when the pointer
        /// is over a node. "Collapse All But This" appears only for an expanded header under the
        /// pointer; the hit check comes first so Node.Level is read only on a hit.
        /// </summary>
        private void ctxAssems_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            bool isGroup = IsShowGroup(tvwAssems);
            // included the TreeView in hittest calculation as the largest element
            Point curPoint = tvwAssems.PointToClient(Control.MousePosition);
            m_hitTestNode = tvwAssems.HitTest(curPoint);
            bool showGroupOptions = (m_hitTestNode.Location != TreeViewHitTestLocations.None);
            // Show collapse all but this group ONLY if hitTest found a Node in a group view root level, not the entire tree.
            selectGroupToolStripMenuItem.Visible = unselectGroupToolStripMenuItem.Visible =
                toolStripMenuItem3.Visible = autoExpandGroupToolStripMenuItem.Visible = toolStripMenuItem1.Visible = // under same condition.
                isGroup;
            collapseAllButThisToolStripMenuItem.Visible = (isGroup && showGroupOptions != false && m_hitTestNode.Node.Level == 0 && m_hitTestNode.Node.IsExpanded);
            selectGroupToolStripMenuItem.Enabled = unselectGroupToolStripMenuItem.Enabled = showGroupOptions;
        }

        /// <summary>
        /// Forces to enable/disable Add button in the ctxAssems context menu.
        /// </summary>
        /// <param name="addition">true = Add, false = remove</param>
        private void RefreshAddButtonEnable(bool addition) {
            // In flat view Add follows whether anything is selected. In grouped view nothing
            // happens when Add already matches the requested state. Otherwise a request to enable
            // succeeds only if a selected leaf sits in an expanded group. A request to disable
            // never returns early, so Add ends disabled.
            if (!IsShowGroup(tvwAssems)) {
                if (tvwAssems.SelectedNodes == null || tvwAssems.SelectedNodes.Count == 0)
                    btnAdd.Enabled = false;
                else
                    btnAdd.Enabled = true;
            }
            else {
                if (btnAdd.Enabled != addition) { // only processes when the add button state may change.
                    foreach (TreeNode node in tvwAssems.SelectedNodes) {
                        if (node.Level == 1 && node.Parent.IsExpanded) {
                            if (addition) {
                                btnAdd.Enabled = true;
                                return;
                            }
                        }
                    }
                    btnAdd.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Only unselects nodes that are from the context popup target.
        /// </summary>
        private void unselectGroupToolStripMenuItem_Click(object sender, EventArgs e) {
            // The scope is the children of a header under the pointer, or the siblings of a leaf
            // under the pointer. Those nodes are dropped from a copy of the selection, and the
            // copy is assigned back to the tree.
            if (m_hitTestNode == null || m_hitTestNode.Location == TreeViewHitTestLocations.None) return;

            if (IsShowGroup(tvwAssems)) {
                // Add potential group collapse options based of mouse pos.
                TreeNodeCollection scopedNodes =
                    (m_hitTestNode.Node.Level == 0 ? m_hitTestNode.Node.Nodes : m_hitTestNode.Node.Parent.Nodes);

                List<TreeNode> remainingNodes = new List<TreeNode>(tvwAssems.SelectedNodes.ToArray());
                foreach (TreeNode node in scopedNodes) {
                    if (remainingNodes.Contains(node)) remainingNodes.Remove(node);
                    if (remainingNodes.Count == 0) break;
                }
                tvwAssems.SelectedNodes = remainingNodes;
                RefreshAddButtonEnable(false);
            }
        }

        /// <summary>
        /// Adds the scoped header's or sibling leaves to the selection list, assigns it back, and
        /// expands the hit node when auto-expand is checked. Add is then rechecked for enabling.
        /// </summary>
        private void selectGroupToolStripMenuItem_Click(object sender, EventArgs e) {
            if (m_hitTestNode == null || m_hitTestNode.Location == TreeViewHitTestLocations.None) return;
            if (IsShowGroup(tvwAssems)) {
                // Add potential group collapse options based of mouse pos.
                TreeNodeCollection scopedNodes =
                    (m_hitTestNode.Node.Level == 0 ? m_hitTestNode.Node.Nodes : m_hitTestNode.Node.Parent.Nodes);

                List<TreeNode> allNodes = tvwAssems.SelectedNodes;
                foreach (TreeNode node in scopedNodes) {
                    if (!allNodes.Contains(node)) allNodes.Add(node);
                }
                tvwAssems.SelectedNodes = allNodes;
                if (autoExpandGroupToolStripMenuItem.Checked) m_hitTestNode.Node.Expand();
                RefreshAddButtonEnable(true);
            }
        }

        /// <summary>
        /// With auto-expand on, every group is opened, so each selected leaf is under an expanded
        /// group and Add can be enabled outright. Otherwise a rescan decides.
        /// </summary>
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e) {
            tvwAssems.SelectAllNodes();
            if (autoExpandGroupToolStripMenuItem.Checked) {
                tvwAssems.ExpandAll();
                btnAdd.Enabled = true;
            }
            else
                RefreshAddButtonEnable(true);
        }

        /// <summary>
        /// Replaces the selection with an empty list and disables Add.
        /// </summary>
        private void unselectAllToolStripMenuItem_Click(object sender, EventArgs e) {
            tvwAssems.SelectedNodes = new List<TreeNode>();
            tvwAssems.SelectedNode = null;
            btnAdd.Enabled = false;
        }

        /// <summary>
        /// Collects roots and their children, then removes list items matched by no node. Each
        /// check sets m_searchName and calls MatchItemsWithName, which touches the file system for
        /// each item–node pair. The Remove button is then synced with what is still selected.
        /// </summary>
        private void removeNotListedToolStripMenuItem_Click(object sender, EventArgs e) {
            List<ListViewItem> removeItems = new List<ListViewItem>();
            List<TreeNode> listed = new List<TreeNode>();
            foreach (TreeNode node in tvwAssems.Nodes) {
                listed.Add(node);
                foreach (TreeNode child in node.Nodes) listed.Add(child);
            }
            foreach (ListViewItem item in lvwSelected.Items) {
                // The item Name is the resolved file path, so it is matched against the node Names
                // anywhere in the tree, including inside groups, the way btnAdd_Click finds items.
                bool found = false;
                foreach (TreeNode node in listed) {
                    m_searchName = node.Name;
                    if (MatchItemsWithName(item)) {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    removeItems.Add(item);
            }
            foreach (ListViewItem item in removeItems) {
                item.Remove();
            }
            btnRemove.Enabled = lvwSelected.SelectedIndices.Count > 0;
        }

        /// <summary>
        /// m_hitTestNode comes from the last menu opening. The item is shown only over an expanded
        /// header, so every other root is collapsed.
        /// </summary>
        private void collapseAllButThisToolStripMenuItem_Click(object sender, EventArgs e) {
            foreach (TreeNode node in tvwAssems.Nodes) {
                if (node != m_hitTestNode.Node) node.Collapse();
            }
        }
        #endregion

        /// <summary>
        /// Returns true iff TreeView is grouped by.
        /// </summary>
        /// <param name="tvw"></param>
        private bool IsShowGroup(TreeView tvw) {
            // The grouping mode is read from ShowPlusMinus, which groupButton_CheckedChanged sets.
            // Any other change to that property would change how every helper here treats the
            // tree.
            return tvw.ShowPlusMinus;
        }

        /// <summary>
        /// Returns namespaces residing in a DLL file, and the fullpath as an out parameter.
        /// </summary>
        /// <param name="arcgisAssemblyName">Name of an ArcGIS assembly.</param>
        /// <param name="getNamespaces">Switch whether to return namespaces.</param>
        /// <param name="fullPath">FullpPath to the targeted ArcGIS Desktop assembly.</param>
        /// <returns>list of namespaces.</returns>
        private List<string> ResolveAssembly(string arcgisAssemblyName, bool getNamespaces, out string fullPath) {
            // An existing file path is used as-is. Otherwise the name is joined to the install
            // folder and ".dll" is appended unless it already ends in ".dll". For example,
            // "ESRI.ArcGIS.Carto" has the extension ".Carto", so it becomes
            // "<install>\ESRI.ArcGIS.Carto.dll".
            string filePath = string.Empty;
            if (File.Exists(arcgisAssemblyName))
                filePath = arcgisAssemblyName;
            else {
                filePath = Path.Combine(ArcGISDotnetPath, arcgisAssemblyName);
                if (!Path.HasExtension(filePath) || Path.GetExtension(filePath).ToLower() != ".dll")
                    filePath += ".dll";
            }
            List<string> result = new List<string>();
            // Without namespace discovery only the full path is computed, and the returned list
            // stays empty.
            if (File.Exists(filePath)) {
                if (!getNamespaces)
                    fullPath = Path.GetFullPath(filePath);
                else {
                    try {
                        Assembly asm = null;
                        // An assembly with the same full name that is already loaded is reused,
                        // searching the reflection-only context first and then the normal one.
                        // Only if neither holds it is the file loaded reflection-only. fullPath
                        // then comes from the loaded copy's Location, which can differ from
                        // filePath.
                        AssemblyName asmName = AssemblyName.GetAssemblyName(filePath);
                        foreach (Assembly curr in AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies()) {
                            Trace.WriteLine(curr.FullName);
                            if (curr.FullName == asmName.FullName) {
                                asm = curr;
                                break;
                            }
                        }

                        if (asm == null) {
                            foreach (Assembly curr in AppDomain.CurrentDomain.GetAssemblies()) {
                                if (curr.FullName == asmName.FullName) {
                                    asm = curr;
                                    break;
                                }
                            }
                            if (asm == null)
                                asm = Assembly.ReflectionOnlyLoadFrom(filePath);
                        }
                        fullPath = asm.Location;
                        // The resolve handler has to be subscribed before GetTypes. In the
                        // reflection-only context, dependencies of the inspected assembly are not
                        // loaded automatically, so enumerating its types needs this handler to
                        // supply them.
                        // It is subscribed once, not again on every call.
                        AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= new ResolveEventHandler(OnAssemblyResolve);
                        AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
                        // Types that cannot be loaded, for want of a dependency, are null and skipped.
                        Type[] types;
                        // Collects distinct, non-empty namespaces, for example one entry for
                        // "ESRI.ArcGIS.Carto" however many types share it.
                        try { types = asm.GetTypes(); }
                        catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                        foreach (Type type in types) {
                            string envNameSpace = type == null ? null : type.Namespace;
                            if (envNameSpace != null && envNameSpace != string.Empty && !result.Contains(envNameSpace))
                                result.Add(envNameSpace);
                        }
                    }
                    catch {
                        // Any failure falls back to the file's full path, and namespaces collected
                        // before the failure are still returned.
                        fullPath = Path.GetFullPath(filePath);
                    }
                }
            }
            else {
                // For a missing file the raw name becomes the path. btnAdd_Click shows it with the
                // "not found" icon, and SelectedAssemblies later drops it.
                fullPath = arcgisAssemblyName;
            }
            return result;
        }

        /// <summary>
        /// AppDomain subscribed event that resolves ArcGIS assembly references.
        /// </summary>
        private Assembly OnAssemblyResolve(Object sender, ResolveEventArgs args) {
            // Resolves dependencies requested during reflection-only type enumeration. It first
            // tries loading by display name. If that fails and the requested name's public key
            // token, as hex without dashes, equals a fixed token, the install folder is searched
            // recursively for "<name>.dll" and the first hit is loaded. Otherwise null is returned
            // and resolution fails.
            try {
                return Assembly.ReflectionOnlyLoad(args.Name);
            }
            catch {
                var argName = new AssemblyName(args.Name);
                string curPkToken = BitConverter.ToString(argName.GetPublicKeyToken()).Replace("-", "");
                // make sure that referring assembly is ArcGIS Desktop and not some other 3rd party product.
                if (curPkToken.ToLower() == "8fc3cc631e44ad86") {
                    string[] files = Directory.GetFiles(ArcGISDotnetPath, argName.Name + ".dll", SearchOption.AllDirectories);
                    if (files != null && files.Length > 0) {
                        return Assembly.ReflectionOnlyLoadFrom(files[0]);
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Searches for any assembly item that either matches the full path name or the ArcGIS assembly name
        /// </summary>
        /// <param name="itm"></param>
        private bool MatchItemsWithName(ListViewItem itm) {
            // When m_searchName is an existing file, the match is exact by Name. Otherwise it is
            // taken as relative to the install folder with ".dll" appended, and compared by full
            // path ignoring case. For example, "Desktop\ESRI.ArcGIS.ArcMapUI" is compared with
            // "<install>\Desktop\ESRI.ArcGIS.ArcMapUI.dll".
            if (File.Exists(m_searchName)) {
                return itm.Name == m_searchName; // code name is already a file path.
            }
            else {
                string filePath = Path.Combine(ArcGISDotnetPath, m_searchName) + ".dll"; // otherwise assume name of ArcGIS assembly.
                return (itm.Name.ToLower() == Path.GetFullPath(filePath).ToLower());
            }
        }

        /// <summary>
        /// Dispose of container of info, not the actual GAC assemblies (Only runtime objects).
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Disposes the designer components, then drops the item cache before base disposal.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            if (m_selItems != null) 
            {
                m_selItems.Clear();
                m_selItems = null;
            }  
            base.Dispose(disposing);
        }
    }

}
