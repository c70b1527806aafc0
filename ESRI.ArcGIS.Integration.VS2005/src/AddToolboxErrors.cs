/*
 * Builds a resizable tool window that lists the tools left out of the assembly and closes with OK.
 */
using System.Collections;
using System.Windows.Forms;

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>
	/// Tells the user which tools of the toolbox could not be converted into classes of the
	/// generated assembly.
	/// </summary>
	public class AddToolboxErrors : Form
	{
		public AddToolboxErrors(ArrayList unaddedTools)
		{
			Label lblMessage = new Label();
			ListBox lstTools = new ListBox();
			Button btnOK = new Button();

			lblMessage.Dock = DockStyle.Top;
			lblMessage.Height = 36;
			lblMessage.Text = "The assembly was created, but these tools could not be added to it:";
			lstTools.Dock = DockStyle.Fill;
			lstTools.IntegralHeight = false;
			// Each tool appears by its ToString text.
			foreach (object tool in unaddedTools)
				lstTools.Items.Add(tool);
			btnOK.Dock = DockStyle.Bottom;
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;

			// The list is added first, so it fills only what the top label and the bottom button
			// leave.
			this.Controls.Add(lstTools);
			this.Controls.Add(lblMessage);
			this.Controls.Add(btnOK);
			this.AcceptButton = btnOK;
			// Escape also closes with OK, since the one button is both the accept and the cancel
			// button.
			this.CancelButton = btnOK;
			this.ClientSize = new System.Drawing.Size(320, 240);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Add ArcGIS Toolbox Reference";
		}
	}
}
