/*
 * Shows a dialog where the user picks ArcGIS product and extension license codes for a project's
 * startup object. The caller fills it through StartupObjectName and PrepareLicenseOptions, then
 * reads SelectedProducts, SelectedExtensions and ShutDownApplication back from the embedded picker
 * after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EnvDTE;

namespace ESRI.ArcGIS.Integration.VS2005
{
	internal partial class AddLicense : System.Windows.Forms.Form
	{
        /// <summary>
        /// Stays null until the IDE setter runs; only the help handler reads it.
        /// </summary>
        private DTE _ide;

		#region Windows Forms Editor Generated Code
	
		public AddLicense()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		#endregion

        public string StartupObjectName
        {
            set { this.txtStartupObject.Text = value; }
        }

        /// <summary>
        /// Hands the product and the current codes to the picker, then sets its shutdown-on-failure
        /// flag, so the dialog opens showing the project's present choices.
        /// </summary>
        public void PrepareLicenseOptions(ArcGISProduct prod, string[] prodCodes, string[] extCodes, bool shutdownApp)
        {
            licensePicker1.FillLicenseInfo(prod, prodCodes, extCodes);
            licensePicker1.ShutDownAppWithLicFail = shutdownApp;
        }

        public string[] SelectedProducts
        {
            get { return licensePicker1.SelectedProducts; }
        }

        public string[] SelectedExtensions
        {
            get { return licensePicker1.SelectedExtensions; }
        }

        public bool ShutDownApplication
        {
            get { return licensePicker1.ShutDownAppWithLicFail; }
        }

        /// <summary>
        /// The captions set in InitializeComponent are only defaults; on Load they are replaced by
        /// resource strings.
        /// </summary>
        private void AddLicense_Load(object sender, System.EventArgs e)
        {
            this.Text = this.lblTitle.Text = ArcGISIntegration.GetResourceString("LicenseInitializerTitle");
            this.lblDesc.Text = ArcGISIntegration.GetResourceString("LicenseInitializerDescription");
            this.btnOK.Text = ArcGISIntegration.GetResourceString("ButtonOK");
            this.btnCancel.Text = ArcGISIntegration.GetResourceString("ButtonCancel");
            this.lblStartupObject.Text = ArcGISIntegration.GetResourceString("LabelLicenseStartupObject");
            this.btnHelp.Text = ArcGISIntegration.GetResourceString("ButtonHelp");
        }

        internal DTE IDE 
        {
            // btnHelp starts disabled in the designer, so help becomes usable only once a caller
            // supplies the IDE here.
            set { _ide = value; btnHelp.Enabled = true; }
        }

        private void AddLicense_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 reuses the button handler, and Handled = true keeps the help request from passing
            // on to parent controls.
            btnHelp_Click(null, null);
            hlpevent.Handled = true;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            IDEWorker.ShowVSHelp(_ide, "ms-help://ESRI.EDNv9.2/NET/5a8f79ef-88eb-4414-9907-3b13fe5c91f5.htm");
        }
	}
}
