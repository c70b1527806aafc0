namespace ESRI.ArcGIS.Integration.VS2005
{
    partial class AddLicense
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddLicense));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlPicture = new System.Windows.Forms.Panel();
            this.picIcon = new System.Windows.Forms.PictureBox();
            this.lblDesc = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.btnHelp = new System.Windows.Forms.Button();
            this.pnlStartupObject = new System.Windows.Forms.Panel();
            this.txtStartupObject = new System.Windows.Forms.TextBox();
            this.lblStartupObject = new System.Windows.Forms.Label();
            this.licensePicker1 = new LicensePicker();
            this.pnlPicture.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
            this.pnlBottom.SuspendLayout();
            this.pnlStartupObject.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(220, 8);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(68, 24);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(296, 8);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(64, 24);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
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
            this.pnlPicture.Size = new System.Drawing.Size(440, 80);
            this.pnlPicture.TabIndex = 3;
            // 
            // picIcon
            // 
            this.picIcon.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.picIcon.Image = ((System.Drawing.Image)(resources.GetObject("picIcon.Image")));
            this.picIcon.Location = new System.Drawing.Point(339, 7);
            this.picIcon.Name = "picIcon";
            this.picIcon.Size = new System.Drawing.Size(96, 65);
            this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picIcon.TabIndex = 2;
            this.picIcon.TabStop = false;
            // 
            // lblDesc
            // 
            this.lblDesc.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDesc.Location = new System.Drawing.Point(32, 40);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(304, 32);
            this.lblDesc.TabIndex = 1;
            this.lblDesc.Text = "Choose the  product and extension license codes to initialize your application w" +
                "ith.";
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(16, 16);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(376, 24);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "ArcGIS License Initializer";
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.btnHelp);
            this.pnlBottom.Controls.Add(this.btnOK);
            this.pnlBottom.Controls.Add(this.btnCancel);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 302);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(440, 40);
            this.pnlBottom.TabIndex = 4;
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnHelp.Enabled = false;
            this.btnHelp.Location = new System.Drawing.Point(368, 8);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(64, 24);
            this.btnHelp.TabIndex = 3;
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // pnlStartupObject
            // 
            this.pnlStartupObject.Controls.Add(this.txtStartupObject);
            this.pnlStartupObject.Controls.Add(this.lblStartupObject);
            this.pnlStartupObject.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlStartupObject.Location = new System.Drawing.Point(0, 80);
            this.pnlStartupObject.Name = "pnlStartupObject";
            this.pnlStartupObject.Padding = new System.Windows.Forms.Padding(5, 5, 5, 0);
            this.pnlStartupObject.Size = new System.Drawing.Size(440, 32);
            this.pnlStartupObject.TabIndex = 6;
            // 
            // txtStartupObject
            // 
            this.txtStartupObject.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtStartupObject.Location = new System.Drawing.Point(109, 5);
            this.txtStartupObject.Name = "txtStartupObject";
            this.txtStartupObject.ReadOnly = true;
            this.txtStartupObject.Size = new System.Drawing.Size(326, 21);
            this.txtStartupObject.TabIndex = 1;
            // 
            // lblStartupObject
            // 
            this.lblStartupObject.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblStartupObject.Location = new System.Drawing.Point(5, 5);
            this.lblStartupObject.Name = "lblStartupObject";
            this.lblStartupObject.Size = new System.Drawing.Size(104, 27);
            this.lblStartupObject.TabIndex = 0;
            this.lblStartupObject.Text = "Startup Object:";
            this.lblStartupObject.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // licensePicker1
            // 
            this.licensePicker1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.licensePicker1.Location = new System.Drawing.Point(0, 112);
            this.licensePicker1.Name = "licensePicker1";
            this.licensePicker1.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.licensePicker1.ShutDownAppWithLicFail = false;
            this.licensePicker1.Size = new System.Drawing.Size(440, 190);
            this.licensePicker1.TabIndex = 7;
            // 
            // AddLicense
            // 
            this.ClientSize = new System.Drawing.Size(440, 342);
            this.Controls.Add(this.licensePicker1);
            this.Controls.Add(this.pnlStartupObject);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.pnlPicture);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddLicense";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "License Initializer";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.AddLicense_HelpRequested);
            this.Load += new System.EventHandler(this.AddLicense_Load);
            this.pnlPicture.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
            this.pnlBottom.ResumeLayout(false);
            this.pnlStartupObject.ResumeLayout(false);
            this.pnlStartupObject.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel pnlPicture;
        private System.Windows.Forms.PictureBox picIcon;
        private System.Windows.Forms.Label lblDesc;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Panel pnlStartupObject;
        private System.Windows.Forms.Label lblStartupObject;
        private System.Windows.Forms.TextBox txtStartupObject;
        private System.Windows.Forms.Button btnHelp;
        private LicensePicker licensePicker1;
    }
}
