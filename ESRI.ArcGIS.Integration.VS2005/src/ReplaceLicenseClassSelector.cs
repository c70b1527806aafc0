/*
 * Modal dialog shown when a project has several candidate license initialization classes. The user
 * either adds a new class file or replaces the code in one listed class. SelectLicenseClass binds
 * the candidates to the list, shows the dialog and turns the radio choice into its out parameter.
 * While the dialog is open, selecting an entry opens and activates that class's document, and
 * hovering over an entry shows its file path in a tooltip. On Load, the designer's default texts
 * are replaced with resource strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EnvDTE;

namespace ESRI.ArcGIS.Integration.VS2005
{
    /// <summary>
    /// Dialog for selecting LicenseInitializer class when the project has multiple
    /// candidate project item
    /// </summary>
    class ReplaceLicenseClassSelector : Form
    {
        private IContainer components;
        private Button btnOK;
        private Button btnCancel;
        private ListBox lstClassSelector;
        private Label lblMessage;
        private RadioButton radNewFile;
        private RadioButton radReplace;
        private ToolTip toolTip1;

        public ReplaceLicenseClassSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Display the UI to let user choose whether to replace or add a license initialization class
        /// </summary>
        /// <param name="candidates">Available classes to choose from.</param>
        /// <param name="selClass">When returns true, is set to either null (add) or the class selected to replace.</param>
        public DialogResult SelectLicenseClass(List<CodeClass> candidates, out CodeClass selClass)
        {
            // Stays null on Cancel and for the add-new choice, so callers check the returned
            // result before using it.
            selClass = null;
            lstClassSelector.Items.Clear();
            lstClassSelector.DisplayMember = "FullName";
            // Binding replaces the list's items, and each entry is shown by its CodeClass
            // FullName.
            lstClassSelector.DataSource = candidates;
            if (ShowDialog() == DialogResult.OK)
            {
                // With replace chosen, the highlighted class is returned; otherwise selClass stays
                // null.
                if (radReplace.Checked) selClass = lstClassSelector.SelectedItem as CodeClass;
                return DialogResult.OK;
            }
            return DialogResult.Cancel;
        }

        private void ReplaceLicenseClassSelector_Load(object sender, EventArgs e)
        {
            lblMessage.Text = ArcGISIntegration.GetResourceString("LicenseMultipleClassesPrompt");
            radNewFile.Text = ArcGISIntegration.GetResourceString("LicenseAddNewClass");
            radReplace.Text = ArcGISIntegration.GetResourceString("LicenseReplaceClass");
            Text = ArcGISIntegration.GetResourceString("LicenseMultipleClasses");
            btnOK.Text = ArcGISIntegration.GetResourceString("ButtonOK");
            btnCancel.Text = ArcGISIntegration.GetResourceString("ButtonCancel");

        }

        /// <summary>
        /// Both radio buttons change together, so this single handler keeps the list enabled only
        /// in replace mode.
        /// </summary>
        private void radNewFile_CheckedChanged(object sender, EventArgs e)
        {
            lstClassSelector.Enabled = radReplace.Checked;
        }

        private void lstClassSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while the list is disabled or has no selection.
            if (lstClassSelector.Enabled && lstClassSelector.SelectedIndex > -1)
            {
                ProjectItem prjItem = ((CodeClass)lstClassSelector.SelectedItem).ProjectItem;
                // The class's file is opened first if it has no document yet, so that Activate has
                // something to show.
                if (prjItem.Document == null) IDEWorker.ActivateCodeDocument(prjItem, false);
                if (prjItem.DTE.ActiveDocument != prjItem.Document)
                {
                    prjItem.Document.Activate();
                    // Activating the document moves focus into the editor, so focus is returned to
                    // the list to keep keyboard selection working.
                    lstClassSelector.Focus();
                }
            }
        }

        private void lstClassSelector_MouseMove(object sender, MouseEventArgs e)
        {
            // Only while no mouse button is held.
            if (e.Button == 0)
            {
                for (int i = 0; i < lstClassSelector.Items.Count; i++)
                {
                    // Hit-test each item's rectangle; the tooltip is set only when the path
                    // changes, so it is not reset while the pointer stays over the same item.
                    if (lstClassSelector.GetItemRectangle(i).Contains(e.Location))
                    {
                        ProjectItem prjItem = ((CodeClass)lstClassSelector.Items[i]).ProjectItem;
                        string filePath = prjItem.get_FileNames(0);
                        if (toolTip1.GetToolTip(lstClassSelector) != filePath)
                        {
                            toolTip1.SetToolTip(lstClassSelector, filePath);
                        }
                        return;
                    }
                }
                // The pointer is over no item, so the tooltip is cleared.
                toolTip1.SetToolTip(lstClassSelector, "");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Disposes the container that owns the tooltip.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the list starts disabled and the add-new option starts checked, which
        /// matches the default null result of SelectLicenseClass.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lstClassSelector = new System.Windows.Forms.ListBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.radNewFile = new System.Windows.Forms.RadioButton();
            this.radReplace = new System.Windows.Forms.RadioButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(180, 248);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(261, 248);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lstClassSelector
            // 
            this.lstClassSelector.Enabled = false;
            this.lstClassSelector.Location = new System.Drawing.Point(31, 108);
            this.lstClassSelector.Name = "lstClassSelector";
            this.lstClassSelector.Size = new System.Drawing.Size(305, 134);
            this.lstClassSelector.TabIndex = 2;
            this.lstClassSelector.SelectedIndexChanged += new System.EventHandler(this.lstClassSelector_SelectedIndexChanged);
            this.lstClassSelector.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lstClassSelector_MouseMove);
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 9);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(324, 34);
            this.lblMessage.TabIndex = 3;
            this.lblMessage.Text = "More than one LicenseInitializer classes have been found in the project. ";
            // 
            // radNewFile
            // 
            this.radNewFile.Checked = true;
            this.radNewFile.Location = new System.Drawing.Point(12, 46);
            this.radNewFile.Name = "radNewFile";
            this.radNewFile.Size = new System.Drawing.Size(324, 24);
            this.radNewFile.TabIndex = 4;
            this.radNewFile.TabStop = true;
            this.radNewFile.Text = "Add a new license initialization class file";
            this.radNewFile.UseVisualStyleBackColor = true;
            this.radNewFile.CheckedChanged += new System.EventHandler(this.radNewFile_CheckedChanged);
            // 
            // radReplace
            // 
            this.radReplace.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.radReplace.Location = new System.Drawing.Point(12, 76);
            this.radReplace.Name = "radReplace";
            this.radReplace.Size = new System.Drawing.Size(324, 26);
            this.radReplace.TabIndex = 5;
            this.radReplace.Text = "Replace initialization code in the selected class";
            this.radReplace.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.radReplace.UseVisualStyleBackColor = true;
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 5000;
            this.toolTip1.InitialDelay = 100;
            this.toolTip1.ReshowDelay = 100;
            this.toolTip1.ShowAlways = true;
            this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTip1.ToolTipTitle = "File name:";
            // 
            // ReplaceLicenseClassSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(347, 281);
            this.Controls.Add(this.radReplace);
            this.Controls.Add(this.radNewFile);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lstClassSelector);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ReplaceLicenseClassSelector";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Multiple Classes Found";
            this.Load += new System.EventHandler(this.ReplaceLicenseClassSelector_Load);
            this.ResumeLayout(false);

        }
    }
}
