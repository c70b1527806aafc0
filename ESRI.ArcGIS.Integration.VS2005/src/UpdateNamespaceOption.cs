/*
 * A Windows Forms control for an options page that ties one checkbox to the
 * AutoNamespaceAddToNewFile setting of an ArcGISToolOption. Assigning DialogPage copies the
 * setting into the checkbox, ticking the box writes it back, and each time the control becomes
 * visible it re-reads the setting. The reference-related label, line, button, combo box and
 * checkbox are created hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ESRI.ArcGIS.Integration.VS2005
{
  internal class UpdateNamespaceOption : UserControl
  {
    /// <summary>
    /// Stays null until DialogPage is assigned; until then the handlers neither read nor write any
    /// setting.
    /// </summary>
    private ArcGISToolOption _optionPage = null;

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.CheckBox chkPromptNew;
    private System.Windows.Forms.Label lblLine1;
    private System.Windows.Forms.Label lblNmspOption;
    private System.Windows.Forms.Label lblRefOption;
    private System.Windows.Forms.Label lblLine2;
    private System.Windows.Forms.Button btnResetRef;
    private System.Windows.Forms.ComboBox cboReference;
    private System.Windows.Forms.CheckBox chkPersistChoice;

    public UpdateNamespaceOption()
    {
      this.InitializeComponent();
    }

    public ArcGISToolOption DialogPage
    {
      set
      {
        _optionPage = value;
        // The checkbox shows the page's value as soon as the page is attached.
        UpdateOptionProperties();
      }
    }

    private void chkPromptNew_CheckedChanged(object sender, EventArgs e)
    {
      // update the settings
      if (_optionPage != null)
      {
        // This also runs when UpdateOptionProperties sets Checked, which writes the same value
        // straight back.
        _optionPage.AutoNamespaceAddToNewFile = chkPromptNew.Checked;

      }
    }

    private void UpdateOptionProperties()
    {
      if (_optionPage != null)
      {
        chkPromptNew.Checked = _optionPage.AutoNamespaceAddToNewFile;
      }
    }

    private void UpdateNamespaceOption_VisibleChanged(object sender, EventArgs e)
    {
      if (this.Visible)
      {
        // Re-reading on show keeps the checkbox in step with changes made to the page while
        // hidden.
        UpdateOptionProperties();
      }
    }

    private void UpdateNamespaceOption_Load(object sender, EventArgs e)
    {
      //set resource string for the option dialog page
      lblNmspOption.Text = ArcGISIntegration.GetResourceString("OptionNamespaceTitle");
      // Replaces the designer's default English texts with resource strings when the control
      // loads.
      chkPromptNew.Text = ArcGISIntegration.GetResourceString("OptionNamespaceAutoNew");
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.chkPromptNew = new System.Windows.Forms.CheckBox();
      this.lblLine1 = new System.Windows.Forms.Label();
      this.lblNmspOption = new System.Windows.Forms.Label();
      this.lblRefOption = new System.Windows.Forms.Label();
      this.lblLine2 = new System.Windows.Forms.Label();
      this.btnResetRef = new System.Windows.Forms.Button();
      this.cboReference = new System.Windows.Forms.ComboBox();
      this.chkPersistChoice = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // chkPromptNew
      // 
      this.chkPromptNew.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
      this.chkPromptNew.Checked = true;
      this.chkPromptNew.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkPromptNew.Location = new System.Drawing.Point(12, 34);
      this.chkPromptNew.Name = "chkPromptNew";
      this.chkPromptNew.Size = new System.Drawing.Size(335, 31);
      this.chkPromptNew.TabIndex = 1;
      this.chkPromptNew.Text = "Automatically add using statements when new item is added to project";
      this.chkPromptNew.TextAlign = System.Drawing.ContentAlignment.TopLeft;
      this.chkPromptNew.UseVisualStyleBackColor = true;
      this.chkPromptNew.CheckedChanged += new System.EventHandler(this.chkPromptNew_CheckedChanged);
      // 
      // lblLine1
      // 
      this.lblLine1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lblLine1.Location = new System.Drawing.Point(6, 15);
      this.lblLine1.Name = "lblLine1";
      this.lblLine1.Size = new System.Drawing.Size(363, 1);
      this.lblLine1.TabIndex = 5;
      // 
      // lblNmspOption
      // 
      this.lblNmspOption.AutoSize = true;
      this.lblNmspOption.Location = new System.Drawing.Point(3, 8);
      this.lblNmspOption.Name = "lblNmspOption";
      this.lblNmspOption.Size = new System.Drawing.Size(144, 13);
      this.lblNmspOption.TabIndex = 7;
      this.lblNmspOption.Text = "Namespace Using Directives";
      // 
      // lblRefOption
      // 
      this.lblRefOption.AutoSize = true;
      this.lblRefOption.Location = new System.Drawing.Point(3, 111);
      this.lblRefOption.Name = "lblRefOption";
      this.lblRefOption.Size = new System.Drawing.Size(99, 13);
      this.lblRefOption.TabIndex = 8;
      this.lblRefOption.Text = "ArcGIS References";
      this.lblRefOption.Visible = false;
      // 
      // lblLine2
      // 
      this.lblLine2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lblLine2.Location = new System.Drawing.Point(5, 118);
      this.lblLine2.Name = "lblLine2";
      this.lblLine2.Size = new System.Drawing.Size(363, 1);
      this.lblLine2.TabIndex = 9;
      this.lblLine2.Visible = false;
      // 
      // btnResetRef
      // 
      this.btnResetRef.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnResetRef.Location = new System.Drawing.Point(282, 155);
      this.btnResetRef.Name = "btnResetRef";
      this.btnResetRef.Size = new System.Drawing.Size(75, 23);
      this.btnResetRef.TabIndex = 11;
      this.btnResetRef.Text = "Reset";
      this.btnResetRef.UseVisualStyleBackColor = true;
      this.btnResetRef.Visible = false;
      // 
      // cboReference
      // 
      this.cboReference.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.cboReference.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboReference.FormattingEnabled = true;
      this.cboReference.Items.AddRange(new object[] {
            "Reset All",
            "Selection Filter (Default: Product Feature)",
            "Product Feature Selection",
            "Building Blocks Selection"});
      this.cboReference.Location = new System.Drawing.Point(12, 157);
      this.cboReference.Name = "cboReference";
      this.cboReference.Size = new System.Drawing.Size(264, 21);
      this.cboReference.TabIndex = 12;
      this.cboReference.Visible = false;
      // 
      // chkPersistChoice
      // 
      this.chkPersistChoice.AutoSize = true;
      this.chkPersistChoice.Location = new System.Drawing.Point(12, 134);
      this.chkPersistChoice.Name = "chkPersistChoice";
      this.chkPersistChoice.Size = new System.Drawing.Size(217, 17);
      this.chkPersistChoice.TabIndex = 13;
      this.chkPersistChoice.Text = "Save settings for assembly listing options";
      this.chkPersistChoice.UseVisualStyleBackColor = true;
      this.chkPersistChoice.Visible = false;
      // 
      // UpdateNamespaceOption
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.chkPersistChoice);
      this.Controls.Add(this.cboReference);
      this.Controls.Add(this.btnResetRef);
      this.Controls.Add(this.lblRefOption);
      this.Controls.Add(this.lblLine2);
      this.Controls.Add(this.chkPromptNew);
      this.Controls.Add(this.lblNmspOption);
      this.Controls.Add(this.lblLine1);
      this.Name = "UpdateNamespaceOption";
      this.Size = new System.Drawing.Size(372, 230);
      this.VisibleChanged += new System.EventHandler(this.UpdateNamespaceOption_VisibleChanged);
      this.Load += new System.EventHandler(this.UpdateNamespaceOption_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
