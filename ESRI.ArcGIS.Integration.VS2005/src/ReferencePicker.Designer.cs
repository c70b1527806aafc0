namespace ESRI.ArcGIS.Integration.VS2005 {
	partial class ReferencePicker {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReferencePicker));
            this.splitContent = new System.Windows.Forms.SplitContainer();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.tvwAssems = new ESRI.ArcGIS.Integration.VS2005.MultiSelectTreeView();
            this.ctxAssems = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.autoExpandGroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.collapseAllButThisToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unselectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.selectGroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unselectGroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.statusStripFilter = new System.Windows.Forms.StatusStrip();
            this.stripBtnFilter = new System.Windows.Forms.ToolStripDropDownButton();
            this.productToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.featureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.blockToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusLabelFilterTitle = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabelFilter = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripAssem = new System.Windows.Forms.ToolStrip();
            this.groupButton = new System.Windows.Forms.ToolStripButton();
            this.alphaButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.featureProductPicker = new System.Windows.Forms.ToolStripDropDownButton();
            this.featureDesktopItem = new System.Windows.Forms.ToolStripMenuItem();
            this.featureEngineItem = new System.Windows.Forms.ToolStripMenuItem();
            this.featureServerItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.desktopToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.engineToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.serverToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.blockProductPicker = new System.Windows.Forms.ToolStripDropDownButton();
            this.blockDesktopItem = new System.Windows.Forms.ToolStripMenuItem();
            this.blockEngineItem = new System.Windows.Forms.ToolStripMenuItem();
            this.blockServerItem = new System.Windows.Forms.ToolStripMenuItem();
            this.blockDropDown = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.optionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stripCboProducts = new System.Windows.Forms.ToolStripComboBox();
            this.lvwSelected = new System.Windows.Forms.ListView();
            this.colPicture = new System.Windows.Forms.ColumnHeader();
            this.colSelectedAssembly = new System.Windows.Forms.ColumnHeader();
            this.ctxSelected = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeNotListedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.splitContent.Panel1.SuspendLayout();
            this.splitContent.Panel2.SuspendLayout();
            this.splitContent.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.ctxAssems.SuspendLayout();
            this.statusStripFilter.SuspendLayout();
            this.toolStripAssem.SuspendLayout();
            this.ctxSelected.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContent
            // 
            this.splitContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContent.Location = new System.Drawing.Point(0, 0);
            this.splitContent.Name = "splitContent";
            this.splitContent.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContent.Panel1
            // 
            this.splitContent.Panel1.Controls.Add(this.toolStripContainer1);
            // 
            // splitContent.Panel2
            // 
            this.splitContent.Panel2.Controls.Add(this.lvwSelected);
            this.splitContent.Panel2.Padding = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.splitContent.Panel2MinSize = 75;
            this.splitContent.Size = new System.Drawing.Size(386, 359);
            this.splitContent.SplitterDistance = 230;
            this.splitContent.SplitterWidth = 2;
            this.splitContent.TabIndex = 4;
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.tvwAssems);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.btnAdd);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.btnRemove);
            this.toolStripContainer1.ContentPanel.Margin = new System.Windows.Forms.Padding(0);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(386, 183);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            this.toolStripContainer1.Size = new System.Drawing.Size(386, 230);
            this.toolStripContainer1.TabIndex = 4;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.statusStripFilter);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStripAssem);
            this.toolStripContainer1.BottomToolStripPanelVisible = false;
            // 
            // tvwAssems
            // 
            this.tvwAssems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tvwAssems.ContextMenuStrip = this.ctxAssems;
            this.tvwAssems.FullRowSelect = true;
            this.tvwAssems.HideSelection = false;
            this.tvwAssems.ImageIndex = 0;
            this.tvwAssems.ImageList = this.imageList1;
            this.tvwAssems.Location = new System.Drawing.Point(3, 3);
            this.tvwAssems.Name = "tvwAssems";
            this.tvwAssems.SelectedImageIndex = 0;
            this.tvwAssems.SelectedNodes = ((System.Collections.Generic.List<System.Windows.Forms.TreeNode>)(resources.GetObject("tvwAssems.SelectedNodes")));
            this.tvwAssems.ShowLines = false;
            this.tvwAssems.Size = new System.Drawing.Size(380, 149);
            this.tvwAssems.SkipSelectLevel = -1;
            this.tvwAssems.TabIndex = 3;
            this.tvwAssems.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvwAssems_NodeMouseDoubleClick);
            this.tvwAssems.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.tvwAssems_AfterCollapse);
            this.tvwAssems.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwAssems_AfterSelect);
            this.tvwAssems.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.tvwAssems_AfterExpand);
            // 
            // ctxAssems
            // 
            this.ctxAssems.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.autoExpandGroupToolStripMenuItem,
            this.collapseAllButThisToolStripMenuItem,
            this.toolStripMenuItem1,
            this.selectAllToolStripMenuItem,
            this.unselectAllToolStripMenuItem,
            this.toolStripMenuItem3,
            this.selectGroupToolStripMenuItem,
            this.unselectGroupToolStripMenuItem});
            this.ctxAssems.Name = "ctxAssems";
            this.ctxAssems.Size = new System.Drawing.Size(181, 148);
            this.ctxAssems.Opening += new System.ComponentModel.CancelEventHandler(this.ctxAssems_Opening);
            // 
            // autoExpandGroupToolStripMenuItem
            // 
            this.autoExpandGroupToolStripMenuItem.Checked = true;
            this.autoExpandGroupToolStripMenuItem.CheckOnClick = true;
            this.autoExpandGroupToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.autoExpandGroupToolStripMenuItem.Name = "autoExpandGroupToolStripMenuItem";
            this.autoExpandGroupToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.autoExpandGroupToolStripMenuItem.Text = "Auto Expand Group";
            // 
            // collapseAllButThisToolStripMenuItem
            // 
            this.collapseAllButThisToolStripMenuItem.Name = "collapseAllButThisToolStripMenuItem";
            this.collapseAllButThisToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.collapseAllButThisToolStripMenuItem.Text = "Collapse All But This";
            this.collapseAllButThisToolStripMenuItem.Click += new System.EventHandler(this.collapseAllButThisToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(177, 6);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.selectAllToolStripMenuItem.Text = "Select All";
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // unselectAllToolStripMenuItem
            // 
            this.unselectAllToolStripMenuItem.Name = "unselectAllToolStripMenuItem";
            this.unselectAllToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.unselectAllToolStripMenuItem.Text = "Clear Selection";
            this.unselectAllToolStripMenuItem.Click += new System.EventHandler(this.unselectAllToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(177, 6);
            // 
            // selectGroupToolStripMenuItem
            // 
            this.selectGroupToolStripMenuItem.Name = "selectGroupToolStripMenuItem";
            this.selectGroupToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.selectGroupToolStripMenuItem.Text = "Select Group";
            this.selectGroupToolStripMenuItem.Click += new System.EventHandler(this.selectGroupToolStripMenuItem_Click);
            // 
            // unselectGroupToolStripMenuItem
            // 
            this.unselectGroupToolStripMenuItem.Name = "unselectGroupToolStripMenuItem";
            this.unselectGroupToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.unselectGroupToolStripMenuItem.Text = "Unselect Group";
            this.unselectGroupToolStripMenuItem.Click += new System.EventHandler(this.unselectGroupToolStripMenuItem_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "VSProject_brokenreference.bmp");
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdd.Enabled = false;
            this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnAdd.Location = new System.Drawing.Point(221, 158);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(78, 22);
            this.btnAdd.TabIndex = 2;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemove.Enabled = false;
            this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnRemove.Location = new System.Drawing.Point(305, 158);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(78, 22);
            this.btnRemove.TabIndex = 3;
            this.btnRemove.Text = "Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // statusStripFilter
            // 
            this.statusStripFilter.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStripFilter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.stripBtnFilter,
            this.statusLabelFilterTitle,
            this.statusLabelFilter});
            this.statusStripFilter.Location = new System.Drawing.Point(0, 0);
            this.statusStripFilter.Name = "statusStripFilter";
            this.statusStripFilter.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.statusStripFilter.Size = new System.Drawing.Size(386, 22);
            this.statusStripFilter.SizingGrip = false;
            this.statusStripFilter.TabIndex = 1;
            // 
            // stripBtnFilter
            // 
            this.stripBtnFilter.AutoToolTip = false;
            this.stripBtnFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.stripBtnFilter.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.productToolStripMenuItem,
            this.featureToolStripMenuItem,
            this.blockToolStripMenuItem,
            this.recentToolStripMenuItem});
            this.stripBtnFilter.Image = ((System.Drawing.Image)(resources.GetObject("stripBtnFilter.Image")));
            this.stripBtnFilter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.stripBtnFilter.Name = "stripBtnFilter";
            this.stripBtnFilter.Size = new System.Drawing.Size(29, 20);
            this.stripBtnFilter.Text = "Filter";
            this.stripBtnFilter.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.AssemblyFilter_DropDownItemClicked);
            // 
            // productToolStripMenuItem
            // 
            this.productToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("productToolStripMenuItem.Image")));
            this.productToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.productToolStripMenuItem.Name = "productToolStripMenuItem";
            this.productToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.productToolStripMenuItem.Text = "Products";
            // 
            // featureToolStripMenuItem
            // 
            this.featureToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("featureToolStripMenuItem.Image")));
            this.featureToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.featureToolStripMenuItem.Name = "featureToolStripMenuItem";
            this.featureToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.featureToolStripMenuItem.Text = "Product Features";
            // 
            // blockToolStripMenuItem
            // 
            this.blockToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("blockToolStripMenuItem.Image")));
            this.blockToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.White;
            this.blockToolStripMenuItem.Name = "blockToolStripMenuItem";
            this.blockToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.blockToolStripMenuItem.Text = "Building Blocks";
            // 
            // recentToolStripMenuItem
            // 
            this.recentToolStripMenuItem.Name = "recentToolStripMenuItem";
            this.recentToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.recentToolStripMenuItem.Text = "Recent";
            this.recentToolStripMenuItem.Visible = false;
            // 
            // statusLabelFilterTitle
            // 
            this.statusLabelFilterTitle.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.statusLabelFilterTitle.Name = "statusLabelFilterTitle";
            this.statusLabelFilterTitle.Size = new System.Drawing.Size(54, 17);
            this.statusLabelFilterTitle.Text = "Filter by:";
            // 
            // statusLabelFilter
            // 
            this.statusLabelFilter.Name = "statusLabelFilter";
            this.statusLabelFilter.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.statusLabelFilter.Size = new System.Drawing.Size(288, 17);
            this.statusLabelFilter.Spring = true;
            this.statusLabelFilter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripAssem
            // 
            this.toolStripAssem.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStripAssem.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripAssem.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.groupButton,
            this.alphaButton,
            this.toolStripSeparator2,
            this.featureProductPicker,
            this.toolStripSeparator1,
            this.desktopToolStripDropDownButton,
            this.engineToolStripDropDownButton,
            this.serverToolStripDropDownButton,
            this.blockProductPicker,
            this.blockDropDown,
            this.stripCboProducts});
            this.toolStripAssem.Location = new System.Drawing.Point(0, 22);
            this.toolStripAssem.Name = "toolStripAssem";
            this.toolStripAssem.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripAssem.Size = new System.Drawing.Size(386, 25);
            this.toolStripAssem.Stretch = true;
            this.toolStripAssem.TabIndex = 0;
            this.toolStripAssem.Text = "Assembly Picker Toolbar";
            // 
            // groupButton
            // 
            this.groupButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.groupButton.Image = ((System.Drawing.Image)(resources.GetObject("groupButton.Image")));
            this.groupButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.groupButton.Name = "groupButton";
            this.groupButton.Size = new System.Drawing.Size(23, 22);
            this.groupButton.ToolTipText = "Categorized";
            this.groupButton.CheckStateChanged += new System.EventHandler(this.groupButton_CheckedChanged);
            this.groupButton.Click += new System.EventHandler(this.toggleGroupOption);
            // 
            // alphaButton
            // 
            this.alphaButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.alphaButton.Image = ((System.Drawing.Image)(resources.GetObject("alphaButton.Image")));
            this.alphaButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.alphaButton.Name = "alphaButton";
            this.alphaButton.Size = new System.Drawing.Size(23, 22);
            this.alphaButton.Text = "toolStripButton1";
            this.alphaButton.ToolTipText = "Alphabetical";
            this.alphaButton.CheckedChanged += new System.EventHandler(this.alphaButton_CheckedChanged);
            this.alphaButton.Click += new System.EventHandler(this.toggleGroupOption);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // featureProductPicker
            // 
            this.featureProductPicker.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.featureProductPicker.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.featureDesktopItem,
            this.featureEngineItem,
            this.featureServerItem});
            this.featureProductPicker.Image = ((System.Drawing.Image)(resources.GetObject("featureProductPicker.Image")));
            this.featureProductPicker.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.featureProductPicker.Name = "featureProductPicker";
            this.featureProductPicker.Size = new System.Drawing.Size(29, 22);
            this.featureProductPicker.Text = "Product";
            this.featureProductPicker.ToolTipText = "Selected Product(s)";
            this.featureProductPicker.Visible = false;
            // 
            // featureDesktopItem
            // 
            this.featureDesktopItem.CheckOnClick = true;
            this.featureDesktopItem.Name = "featureDesktopItem";
            this.featureDesktopItem.Size = new System.Drawing.Size(124, 22);
            this.featureDesktopItem.Text = "Desktop";
            this.featureDesktopItem.CheckStateChanged += new System.EventHandler(this.productToolStripMenuItem_CheckedChanged);
            // 
            // featureEngineItem
            // 
            this.featureEngineItem.CheckOnClick = true;
            this.featureEngineItem.Name = "featureEngineItem";
            this.featureEngineItem.Size = new System.Drawing.Size(124, 22);
            this.featureEngineItem.Text = "Engine";
            this.featureEngineItem.CheckStateChanged += new System.EventHandler(this.productToolStripMenuItem_CheckedChanged);
            // 
            // featureServerItem
            // 
            this.featureServerItem.CheckOnClick = true;
            this.featureServerItem.Name = "featureServerItem";
            this.featureServerItem.Size = new System.Drawing.Size(124, 22);
            this.featureServerItem.Text = "Server";
            this.featureServerItem.CheckStateChanged += new System.EventHandler(this.productToolStripMenuItem_CheckedChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            this.toolStripSeparator1.Visible = false;
            // 
            // desktopToolStripDropDownButton
            // 
            this.desktopToolStripDropDownButton.AutoToolTip = false;
            this.desktopToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.desktopToolStripDropDownButton.Image = ((System.Drawing.Image)(resources.GetObject("desktopToolStripDropDownButton.Image")));
            this.desktopToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.desktopToolStripDropDownButton.Name = "desktopToolStripDropDownButton";
            this.desktopToolStripDropDownButton.Size = new System.Drawing.Size(59, 22);
            this.desktopToolStripDropDownButton.Text = "Desktop";
            this.desktopToolStripDropDownButton.Visible = false;
            this.desktopToolStripDropDownButton.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.featureDropDownItemClicked);
            this.desktopToolStripDropDownButton.VisibleChanged += new System.EventHandler(this.subMenu_VisibleChanged);
            // 
            // engineToolStripDropDownButton
            // 
            this.engineToolStripDropDownButton.AutoToolTip = false;
            this.engineToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.engineToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.engineToolStripDropDownButton.Name = "engineToolStripDropDownButton";
            this.engineToolStripDropDownButton.Size = new System.Drawing.Size(52, 22);
            this.engineToolStripDropDownButton.Text = "Engine";
            this.engineToolStripDropDownButton.Visible = false;
            this.engineToolStripDropDownButton.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.featureDropDownItemClicked);
            // 
            // serverToolStripDropDownButton
            // 
            this.serverToolStripDropDownButton.AutoToolTip = false;
            this.serverToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.serverToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.serverToolStripDropDownButton.Name = "serverToolStripDropDownButton";
            this.serverToolStripDropDownButton.Size = new System.Drawing.Size(52, 22);
            this.serverToolStripDropDownButton.Text = "Server";
            this.serverToolStripDropDownButton.Visible = false;
            this.serverToolStripDropDownButton.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.featureDropDownItemClicked);
            // 
            // blockProductPicker
            // 
            this.blockProductPicker.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.blockProductPicker.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.blockDesktopItem,
            this.blockEngineItem,
            this.blockServerItem});
            this.blockProductPicker.Image = ((System.Drawing.Image)(resources.GetObject("blockProductPicker.Image")));
            this.blockProductPicker.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.blockProductPicker.Name = "blockProductPicker";
            this.blockProductPicker.Size = new System.Drawing.Size(29, 22);
            this.blockProductPicker.Text = "Product";
            this.blockProductPicker.ToolTipText = "Selected Product(s)";
            this.blockProductPicker.Visible = false;
            // 
            // blockDesktopItem
            // 
            this.blockDesktopItem.CheckOnClick = true;
            this.blockDesktopItem.Name = "blockDesktopItem";
            this.blockDesktopItem.Size = new System.Drawing.Size(124, 22);
            this.blockDesktopItem.Text = "Desktop";
            this.blockDesktopItem.CheckStateChanged += new System.EventHandler(this.productToolStripMenuItem_CheckedChanged);
            // 
            // blockEngineItem
            // 
            this.blockEngineItem.CheckOnClick = true;
            this.blockEngineItem.Name = "blockEngineItem";
            this.blockEngineItem.Size = new System.Drawing.Size(124, 22);
            this.blockEngineItem.Text = "Engine";
            this.blockEngineItem.CheckStateChanged += new System.EventHandler(this.productToolStripMenuItem_CheckedChanged);
            // 
            // blockServerItem
            // 
            this.blockServerItem.CheckOnClick = true;
            this.blockServerItem.Name = "blockServerItem";
            this.blockServerItem.Size = new System.Drawing.Size(124, 22);
            this.blockServerItem.Text = "Server";
            this.blockServerItem.CheckStateChanged += new System.EventHandler(this.productToolStripMenuItem_CheckedChanged);
            // 
            // blockDropDown
            // 
            this.blockDropDown.AutoToolTip = false;
            this.blockDropDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.blockDropDown.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator,
            this.optionToolStripMenuItem});
            this.blockDropDown.ImageTransparentColor = System.Drawing.Color.White;
            this.blockDropDown.Name = "blockDropDown";
            this.blockDropDown.Size = new System.Drawing.Size(88, 22);
            this.blockDropDown.Text = "Building Blocks";
            this.blockDropDown.Visible = false;
            this.blockDropDown.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.blockDropDown_DropDownItemClicked);
            this.blockDropDown.VisibleChanged += new System.EventHandler(this.subMenu_VisibleChanged);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(152, 6);
            // 
            // optionToolStripMenuItem
            // 
            this.optionToolStripMenuItem.Name = "optionToolStripMenuItem";
            this.optionToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.optionToolStripMenuItem.Text = "Quick Select...";
            this.optionToolStripMenuItem.Click += new System.EventHandler(this.optionToolStripMenuItem_Click);
            // 
            // stripCboProducts
            // 
            this.stripCboProducts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stripCboProducts.Name = "stripCboProducts";
            this.stripCboProducts.Size = new System.Drawing.Size(121, 25);
            this.stripCboProducts.Visible = false;
            this.stripCboProducts.SelectedIndexChanged += new System.EventHandler(this.stripCboProducts_SelectedIndexChanged);
            this.stripCboProducts.VisibleChanged += new System.EventHandler(this.subMenu_VisibleChanged);
            // 
            // lvwSelected
            // 
            this.lvwSelected.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colPicture,
            this.colSelectedAssembly});
            this.lvwSelected.ContextMenuStrip = this.ctxSelected;
            this.lvwSelected.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwSelected.FullRowSelect = true;
            this.lvwSelected.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvwSelected.Location = new System.Drawing.Point(3, 0);
            this.lvwSelected.Margin = new System.Windows.Forms.Padding(0);
            this.lvwSelected.Name = "lvwSelected";
            this.lvwSelected.Size = new System.Drawing.Size(380, 124);
            this.lvwSelected.SmallImageList = this.imageList2;
            this.lvwSelected.TabIndex = 1;
            this.lvwSelected.UseCompatibleStateImageBehavior = false;
            this.lvwSelected.View = System.Windows.Forms.View.Details;
            this.lvwSelected.DoubleClick += new System.EventHandler(this.btnRemove_Click);
            this.lvwSelected.SelectedIndexChanged += new System.EventHandler(this.lvwSelected_SelectedIndexChanged);
            // 
            // colPicture
            // 
            this.colPicture.DisplayIndex = 1;
            this.colPicture.Text = "Type";
            this.colPicture.Width = 40;
            // 
            // colSelectedAssembly
            // 
            this.colSelectedAssembly.DisplayIndex = 0;
            this.colSelectedAssembly.Text = "Selected Assemblies";
            this.colSelectedAssembly.Width = 250;
            // 
            // ctxSelected
            // 
            this.ctxSelected.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeAllToolStripMenuItem,
            this.removeNotListedToolStripMenuItem});
            this.ctxSelected.Name = "ctxSelected";
            this.ctxSelected.Size = new System.Drawing.Size(176, 48);
            // 
            // removeAllToolStripMenuItem
            // 
            this.removeAllToolStripMenuItem.Name = "removeAllToolStripMenuItem";
            this.removeAllToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.removeAllToolStripMenuItem.Text = "Remove All";
            this.removeAllToolStripMenuItem.Click += new System.EventHandler(this.removeAllToolStripMenuItem_Click);
            // 
            // removeNotListedToolStripMenuItem
            // 
            this.removeNotListedToolStripMenuItem.Name = "removeNotListedToolStripMenuItem";
            this.removeNotListedToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.removeNotListedToolStripMenuItem.Text = "Remove Not Listed";
            this.removeNotListedToolStripMenuItem.Click += new System.EventHandler(this.removeNotListedToolStripMenuItem_Click);
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList2.Images.SetKeyName(0, "NewReference.bmp");
            this.imageList2.Images.SetKeyName(1, "ExistingAssembly.bmp");
            this.imageList2.Images.SetKeyName(2, "VSProject_brokenreference.bmp");
            // 
            // ReferencePicker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContent);
            this.Name = "ReferencePicker";
            this.Size = new System.Drawing.Size(386, 359);
            this.Load += new System.EventHandler(this.ReferencePicker_Load);
            this.splitContent.Panel1.ResumeLayout(false);
            this.splitContent.Panel2.ResumeLayout(false);
            this.splitContent.ResumeLayout(false);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.ctxAssems.ResumeLayout(false);
            this.statusStripFilter.ResumeLayout(false);
            this.statusStripFilter.PerformLayout();
            this.toolStripAssem.ResumeLayout(false);
            this.toolStripAssem.PerformLayout();
            this.ctxSelected.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		#endregion

		private System.Windows.Forms.ListView lvwSelected;
		private System.Windows.Forms.SplitContainer splitContent;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.ColumnHeader colSelectedAssembly;
        private System.Windows.Forms.ToolStrip toolStripAssem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripDropDownButton featureProductPicker;
        private System.Windows.Forms.ToolStripMenuItem featureDesktopItem;
        private System.Windows.Forms.ToolStripMenuItem featureServerItem;
        private System.Windows.Forms.ToolStripMenuItem featureEngineItem;
        private System.Windows.Forms.ToolStripDropDownButton desktopToolStripDropDownButton;
        private System.Windows.Forms.ToolStripDropDownButton engineToolStripDropDownButton;
        private System.Windows.Forms.ToolStripDropDownButton serverToolStripDropDownButton;
        private System.Windows.Forms.ToolStripDropDownButton blockProductPicker;
        private System.Windows.Forms.ToolStripMenuItem blockDesktopItem;
        private System.Windows.Forms.ToolStripMenuItem blockEngineItem;
        private System.Windows.Forms.ToolStripMenuItem blockServerItem;
        private System.Windows.Forms.ToolStripDropDownButton blockDropDown;
        private System.Windows.Forms.ToolStripMenuItem optionToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripComboBox stripCboProducts;
        private System.Windows.Forms.ToolStripButton groupButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ColumnHeader colPicture;
        private System.Windows.Forms.ImageList imageList2;
        private System.Windows.Forms.StatusStrip statusStripFilter;
        private System.Windows.Forms.ToolStripDropDownButton stripBtnFilter;
        private System.Windows.Forms.ToolStripMenuItem productToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem featureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem blockToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelFilterTitle;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelFilter;
        private System.Windows.Forms.ToolStripMenuItem recentToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip ctxSelected;
        private System.Windows.Forms.ToolStripMenuItem removeAllToolStripMenuItem;
        private MultiSelectTreeView tvwAssems;
        private System.Windows.Forms.ToolStripButton alphaButton;
        private System.Windows.Forms.ContextMenuStrip ctxAssems;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectGroupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unselectGroupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unselectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem removeNotListedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem autoExpandGroupToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem collapseAllButThisToolStripMenuItem;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ImageList imageList1;
	}
}
