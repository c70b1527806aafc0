/*
 * A modal dialog that stacks a ReferencePicker above a 190-pixel LicensePicker and a 36-pixel
 * button bar. Set IDE before ShowTemplateOption, because filling the reference picker uses the
 * stored DTE. ShowTemplateOption hides the parts the template does not ask for, fills the visible
 * ones and shows the form modally over a raw window handle. Afterwards, the Selected properties
 * and ShutDownAppWithLicFail read the pickers' current state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EnvDTE;

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>
	/// The options of a new project from an ArcGIS template: its references (ReferencePicker) and
	/// its license initialization (LicensePicker), each shown only when the template asks for it.
	/// </summary>
	internal class ProjTemplateOptions : Form
	{
		private ReferencePicker referencePicker1;
		private LicensePicker licensePicker1;
		private Button btnOK;
		private Button btnCancel;
		private DTE _ide;

		public ProjTemplateOptions()
		{
			referencePicker1 = new ReferencePicker();
			licensePicker1 = new LicensePicker();
			btnOK = new Button();
			btnCancel = new Button();
			Panel buttons = new Panel();

			referencePicker1.Dock = DockStyle.Fill;
			licensePicker1.Dock = DockStyle.Bottom;
			licensePicker1.Height = 190;
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 36;
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			// The panel still has its default width here; the Right anchor keeps both buttons at
			// the same distance from the right edge once docking widens the panel.
			btnOK.Location = new Point(buttons.Width - 160, 6);
			btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(buttons.Width - 80, 6);
			btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttons.Controls.Add(btnOK);
			buttons.Controls.Add(btnCancel);

			// Docking is laid out from the last control added back to the first. So the button bar
			// takes the bottom edge, the license picker sits above it, and the reference picker
			// fills the rest; changing this order changes the stacking.
			this.Controls.Add(referencePicker1);
			this.Controls.Add(licensePicker1);
			this.Controls.Add(buttons);
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.ClientSize = new Size(600, 560);
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "ArcGIS Project Options";
		}

		internal DTE IDE
		{
			set { _ide = value; }
		}

		/// <summary>
		/// Shows the reference part for addReference (with the template's product and application
		/// chosen for autoReference) and the license part for licenseInit.
		/// </summary>
		public DialogResult ShowTemplateOption(IntPtr owner, bool licenseInit, bool addReference, bool autoReference, ArcGISProduct product, ArcGISApp app)
		{
			referencePicker1.Visible = addReference;
			licensePicker1.Visible = licenseInit;
			// Without the reference picker, the license picker fills the form instead of keeping
			// its 190-pixel height.
			if (!addReference)
				licensePicker1.Dock = DockStyle.Fill;
			if (addReference)
			{
				// With autoReference, the template's product and app are passed on; otherwise
				// Unknown and None are passed in their place.
				if (autoReference)
					referencePicker1.FillReferenceInfo(product, app, _ide);
				else
					referencePicker1.FillReferenceInfo(ArcGISProduct.Unknown, ArcGISApp.None, _ide);
			}
			if (licenseInit)
				licensePicker1.FillLicenseInfo(new ArcGISProduct[] { product }, new ArcGISProduct[] { product });
			// OwnerWindow wraps the native handle so that ShowDialog can parent the dialog to a
			// window that is not a WinForms control, and CenterParent centres the dialog over it.
			return ShowDialog(new OwnerWindow(owner));
		}

		public string[] SelectedAssemblies
		{
			get { return referencePicker1.SelectedAssemblies.ToArray(); }
		}

		public string[] SelectedProducts
		{
			get { return licensePicker1.SelectedProducts; }
		}

		public string[] SelectedExtensions
		{
			get { return licensePicker1.SelectedExtensions; }
		}

		public bool ShutDownAppWithLicFail
		{
			get { return licensePicker1.ShutDownAppWithLicFail; }
		}

		private class OwnerWindow : IWin32Window
		{
			private readonly IntPtr m_handle;

			public OwnerWindow(IntPtr handle)
			{
				m_handle = handle;
			}

			public IntPtr Handle
			{
				get { return m_handle; }
			}
		}
	}
}
