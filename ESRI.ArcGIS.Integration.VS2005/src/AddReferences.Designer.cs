using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using EnvDTE;
using VSLangProj;

namespace ESRI.ArcGIS.Integration.VS2005
{
    /// <summary>
    /// Dialog for adding ArcGIS reference and namespace to a project
    /// </summary>
    partial class AddReferences
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.SplitContainer splitMain;
        private System.Windows.Forms.PictureBox picIcon;
        private System.Windows.Forms.Label lblDesc;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnFinish;
        private ReferencePicker referencePicker1;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private Button btnCSOptions;
        private Label lblNamespace;
        private ListView lvwNamespace;
        private ColumnHeader columnHeader1;
        private TreeView tvwReferences;
        private ImageList imageList1;
        private Label lblReference;
        private SplitContainer splitContainer1;
        private Button btnRemove;

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddReferences));
            TreeNode treeNode1 = new TreeNode("Existing References", 1, 1);
            TreeNode treeNode2 = new TreeNode("Candidates", 3, 3);
            ListViewGroup listViewGroup1 = new ListViewGroup("Selected ", HorizontalAlignment.Left);
            ListViewGroup listViewGroup2 = new ListViewGroup("Existing", HorizontalAlignment.Left);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.splitMain = new System.Windows.Forms.SplitContainer();
            this.picIcon = new System.Windows.Forms.PictureBox();
            this.lblDesc = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.referencePicker1 = new ESRI.ArcGIS.Integration.VS2005.ReferencePicker();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.btnRemove = new System.Windows.Forms.Button();
            this.lblReference = new System.Windows.Forms.Label();
            this.tvwReferences = new System.Windows.Forms.TreeView();
            this.lvwNamespace = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.btnCSOptions = new System.Windows.Forms.Button();
            this.lblNamespace = new System.Windows.Forms.Label();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnFinish = new System.Windows.Forms.Button();
            this.splitMain.Panel1.SuspendLayout();
            this.splitMain.Panel2.SuspendLayout();
            this.splitMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList1.Images.SetKeyName(0, "VSObject_Assembly.bmp");
            this.imageList1.Images.SetKeyName(1, "ReferenceFolder.bmp");
            this.imageList1.Images.SetKeyName(2, "NewReference.bmp");
            this.imageList1.Images.SetKeyName(3, "NewReferenceFolder.bmp");
            this.imageList1.Images.SetKeyName(4, "RemoveReference.bmp");
            this.imageList1.Images.SetKeyName(5, "Delete.bmp");
            this.imageList1.Images.SetKeyName(6, "Edit_Undo.bmp");
            // 
            // splitMain
            // 
            this.splitMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitMain.IsSplitterFixed = true;
            this.splitMain.Location = new System.Drawing.Point(0, 0);
            this.splitMain.Name = "splitMain";
            this.splitMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitMain.Panel1
            // 
            this.splitMain.Panel1.BackColor = System.Drawing.SystemColors.Window;
            this.splitMain.Panel1.Controls.Add(this.picIcon);
            this.splitMain.Panel1.Controls.Add(this.lblDesc);
            this.splitMain.Panel1.Controls.Add(this.lblTitle);
            this.splitMain.Panel1Collapsed = true;
            // 
            // splitMain.Panel2
            // 
            this.splitMain.Panel2.Controls.Add(this.tabControl1);
            this.splitMain.Panel2.Controls.Add(this.btnHelp);
            this.splitMain.Panel2.Controls.Add(this.btnCancel);
            this.splitMain.Panel2.Controls.Add(this.btnFinish);
            this.splitMain.Panel2.Padding = new System.Windows.Forms.Padding(5);
            this.splitMain.Size = new System.Drawing.Size(423, 387);
            this.splitMain.SplitterDistance = 68;
            this.splitMain.SplitterWidth = 1;
            this.splitMain.TabIndex = 0;
            // 
            // picIcon
            // 
            this.picIcon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picIcon.Image = ((System.Drawing.Image)(resources.GetObject("picIcon.Image")));
            this.picIcon.Location = new System.Drawing.Point(320, 9);
            this.picIcon.Name = "picIcon";
            this.picIcon.Size = new System.Drawing.Size(92, 56);
            this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picIcon.TabIndex = 5;
            this.picIcon.TabStop = false;
            // 
            // lblDesc
            // 
            this.lblDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDesc.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDesc.Location = new System.Drawing.Point(22, 30);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(286, 32);
            this.lblDesc.TabIndex = 4;
            this.lblDesc.Text = "Choose assemblies to be added as references to your project.";
            this.lblDesc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(13, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(278, 24);
            this.lblTitle.TabIndex = 3;
            this.lblTitle.Text = "ArcGIS Assemblies";
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(407, 340);
            this.tabControl1.TabIndex = 15;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.referencePicker1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(399, 314);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "References";
            // 
            // referencePicker1
            // 
            this.referencePicker1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.referencePicker1.Location = new System.Drawing.Point(3, 3);
            this.referencePicker1.Name = "referencePicker1";
            this.referencePicker1.Size = new System.Drawing.Size(393, 308);
            this.referencePicker1.TabIndex = 14;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.splitContainer1);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(399, 314);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Namespaces";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.btnRemove);
            this.splitContainer1.Panel1.Controls.Add(this.lblReference);
            this.splitContainer1.Panel1.Controls.Add(this.tvwReferences);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.lvwNamespace);
            this.splitContainer1.Panel2.Controls.Add(this.btnCSOptions);
            this.splitContainer1.Panel2.Controls.Add(this.lblNamespace);
            this.splitContainer1.Size = new System.Drawing.Size(393, 308);
            this.splitContainer1.SplitterDistance = 125;
            this.splitContainer1.TabIndex = 14;
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemove.Enabled = false;
            this.btnRemove.Location = new System.Drawing.Point(315, 22);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 23);
            this.btnRemove.TabIndex = 14;
            this.btnRemove.Text = "Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // lblReference
            // 
            this.lblReference.AutoSize = true;
            this.lblReference.Location = new System.Drawing.Point(3, 3);
            this.lblReference.Name = "lblReference";
            this.lblReference.Size = new System.Drawing.Size(110, 13);
            this.lblReference.TabIndex = 12;
            this.lblReference.Text = "Selected References:";
            // 
            // tvwReferences
            // 
            this.tvwReferences.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvwReferences.FullRowSelect = true;
            this.tvwReferences.HideSelection = false;
            this.tvwReferences.ImageIndex = 0;
            this.tvwReferences.ImageList = this.imageList1;
            this.tvwReferences.Location = new System.Drawing.Point(3, 22);
            this.tvwReferences.Name = "tvwReferences";
            treeNode1.ImageIndex = 1;
            treeNode1.Name = "ProjectReferences";
            treeNode1.SelectedImageIndex = 1;
            treeNode1.Text = "Existing References";
            treeNode1.ToolTipText = "ESRI.ArcGIS assemblies added to project";
            treeNode2.ImageIndex = 3;
            treeNode2.Name = "NewReferences";
            treeNode2.SelectedImageIndex = 3;
            treeNode2.Text = "Candidates";
            treeNode2.ToolTipText = "Assemblies selected in the References tab";
            this.tvwReferences.Nodes.AddRange(new TreeNode[] {
            treeNode1,
            treeNode2});
            this.tvwReferences.SelectedImageIndex = 0;
            this.tvwReferences.Size = new System.Drawing.Size(306, 100);
            this.tvwReferences.TabIndex = 10;
            this.tvwReferences.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwReferences_AfterSelect);
            this.tvwReferences.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvwReferences_BeforeCollapse);
            // 
            // lvwNamespace
            // 
            this.lvwNamespace.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvwNamespace.CheckBoxes = true;
            this.lvwNamespace.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader1});
            listViewGroup1.Header = "Selected ";
            listViewGroup1.Name = "NamespaceGroupDynamic";
            listViewGroup2.Header = "Existing";
            listViewGroup2.Name = "NamespaceGroupExisting";
            this.lvwNamespace.Groups.AddRange(new ListViewGroup[] {
            listViewGroup1,
            listViewGroup2});
            this.lvwNamespace.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvwNamespace.Location = new System.Drawing.Point(0, 23);
            this.lvwNamespace.Name = "lvwNamespace";
            this.lvwNamespace.ShowGroups = false;
            this.lvwNamespace.Size = new System.Drawing.Size(309, 153);
            this.lvwNamespace.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvwNamespace.TabIndex = 5;
            this.lvwNamespace.UseCompatibleStateImageBehavior = false;
            this.lvwNamespace.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Namespaces";
            this.columnHeader1.Width = 150;
            // 
            // btnCSOptions
            // 
            this.btnCSOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCSOptions.Location = new System.Drawing.Point(315, 23);
            this.btnCSOptions.Name = "btnCSOptions";
            this.btnCSOptions.Size = new System.Drawing.Size(75, 23);
            this.btnCSOptions.TabIndex = 7;
            this.btnCSOptions.Text = "Options...";
            this.btnCSOptions.UseVisualStyleBackColor = true;
            this.btnCSOptions.Click += new System.EventHandler(this.btnCSOptions_Click);
            // 
            // lblNamespace
            // 
            this.lblNamespace.AutoSize = true;
            this.lblNamespace.Location = new System.Drawing.Point(3, 3);
            this.lblNamespace.Name = "lblNamespace";
            this.lblNamespace.Size = new System.Drawing.Size(180, 13);
            this.lblNamespace.TabIndex = 6;
            this.lblNamespace.Text = "Available ESRI.ArcGIS Namespaces:";
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.Enabled = false;
            this.btnHelp.Location = new System.Drawing.Point(339, 354);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(72, 24);
            this.btnHelp.TabIndex = 13;
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(261, 354);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 24);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "Cancel";
            // 
            // btnFinish
            // 
            this.btnFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFinish.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnFinish.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnFinish.Location = new System.Drawing.Point(185, 354);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new System.Drawing.Size(72, 24);
            this.btnFinish.TabIndex = 11;
            this.btnFinish.Text = "OK";
            // 
            // AddReferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(423, 387);
            this.Controls.Add(this.splitMain);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(350, 250);
            this.Name = "AddReferences";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add ArcGIS Reference";
            this.VisibleChanged += new System.EventHandler(this.AddReferences_VisibleChanged);
            this.Load += new System.EventHandler(this.AddReferences_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.AddReferences_HelpRequested);
            this.splitMain.Panel1.ResumeLayout(false);
            this.splitMain.Panel2.ResumeLayout(false);
            this.splitMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
