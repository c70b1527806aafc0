/*
 * A fixed-size modal dialog that collects a user name, a password typed twice, a domain and an
 * encrypt flag. After ShowDialog returns OK, the caller reads User and Domain (trimmed), Password
 * (untrimmed) and EncryptIdentity. Only btnOK_Click sets OK, and only once the name is non-empty
 * and both password boxes match. Cancel or Escape closes the form at once. Set MessageBoxShell
 * before showing the form to send validation messages through the Visual Studio shell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>
	/// Asks for the identity a web site impersonates: user name, password (typed twice), domain
	/// (empty for a local account) and whether the identity is stored encrypted.
	/// </summary>
	internal class IdentityEditorForm : Form
	{
		private TextBox txtUser = new TextBox();
		private TextBox txtPassword = new TextBox();
		private TextBox txtConfirm = new TextBox();
		private TextBox txtDomain = new TextBox();
		private CheckBox chkEncrypt = new CheckBox();
		private Button btnOK = new Button();
		private Button btnCancel = new Button();

		public IdentityEditorForm()
		{
			string[] labels = { "User name:", "Password:", "Confirm password:", "Domain:" };
			TextBox[] boxes = { txtUser, txtPassword, txtConfirm, txtDomain };
			// Rows are 30 pixels apart and each label sits 3 pixels below its box; for example,
			// row 2 (Confirm) has its label at y=75 and its box at y=72.
			for (int i = 0; i < boxes.Length; i++)
			{
				Label label = new Label();
				label.Text = labels[i];
				label.Location = new Point(12, 15 + i * 30);
				label.Size = new Size(110, 20);
				boxes[i].Location = new Point(125, 12 + i * 30);
				boxes[i].Size = new Size(200, 20);
				this.Controls.Add(label);
				this.Controls.Add(boxes[i]);
			}
			txtPassword.UseSystemPasswordChar = txtConfirm.UseSystemPasswordChar = true;
			chkEncrypt.Text = "Encrypt the identity in web.config";
			chkEncrypt.Location = new Point(12, 135);
			chkEncrypt.Size = new Size(300, 20);
			chkEncrypt.Checked = true;
			// btnOK has no DialogResult of its own, so Enter or a click only runs the checks, and
			// the form closes only when btnOK_Click sets DialogResult.
			btnOK.Text = "OK";
			btnOK.Location = new Point(170, 165);
			btnOK.Click += new EventHandler(btnOK_Click);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(250, 165);
			this.Controls.Add(chkEncrypt);
			this.Controls.Add(btnOK);
			this.Controls.Add(btnCancel);
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.ClientSize = new Size(340, 200);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Identity Impersonation";
		}

		/// <summary>The shell that shows this form's own messages.</summary>
		public IVsUIShell MessageBoxShell { get; set; }

		public string User
		{
			get { return txtUser.Text.Trim(); }
		}

		public string Password
		{
			// Not trimmed, so leading or trailing spaces are part of the password.
			get { return txtPassword.Text; }
		}

		public string Domain
		{
			get { return txtDomain.Text.Trim(); }
		}

		public bool EncryptIdentity
		{
			get { return chkEncrypt.Checked; }
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// User is trimmed, so a name of only spaces is rejected; the raw password texts are
			// compared, so two empty boxes pass.
			if (User.Length == 0)
				ShowMessage("Enter a user name.");
			else if (txtPassword.Text != txtConfirm.Text)
				ShowMessage("The passwords do not match.");
			else
				this.DialogResult = DialogResult.OK;
		}

		private void ShowMessage(string message)
		{
			// Without a shell, it falls back to a WinForms message box owned by this form.
			if (MessageBoxShell == null)
			{
				MessageBox.Show(this, message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			Guid clsid = Guid.Empty;
			int result;
			MessageBoxShell.ShowMessageBox(0, ref clsid, this.Text, message, string.Empty, 0,
				OLEMSGBUTTON.OLEMSGBUTTON_OK, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST, OLEMSGICON.OLEMSGICON_WARNING, 0, out result);
		}
	}
}
