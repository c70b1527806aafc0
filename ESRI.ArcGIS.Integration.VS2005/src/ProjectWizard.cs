/*
 * Implements the Visual Studio template wizard in two phases that share state through private
 * fields. RunStarted reads the template's custom parameters and checks that the ArcGIS SDK is
 * installed. When license or reference options are requested, it also shows an options dialog and
 * stores the user's choices. ProjectFinishedGenerating runs later on the generated project and
 * applies those stored choices in a fixed order: COM registration, debug application, references,
 * linked DLL repair, license startup code, then collapsing the references node. Throwing
 * WizardBackoutException or WizardCancelledException from RunStarted stops project creation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

using VSLangProj;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.TemplateWizard;
using System.Collections.Specialized;
using ESRI.ArcGIS.Integration.VS2005;
using ESRI.ArcGIS.Integration.VS2005.DeployLinkedFile;

namespace ESRI.ArcGIS.Integration.VS2005
{
    /// <summary>
    /// Main project wizard controller
    /// </summary>
    [ComVisible(false)]
    class ProjectWizard : IWizard
    {
        #region Private Members
        private readonly string ERROR_TITLE = "Failed to create project";

        /// <summary>
        /// Filled only by RunStarted; the arrays stay null when the dialog did not ask for them,
        /// and ProjectFinishedGenerating treats null or empty as nothing to do.
        /// </summary>
        private string[] m_selectedAssemblies;
        private string[] m_selectedLicenseProducts;
        private string[] m_selectedLicenseExtensions;
        /// <summary>
        /// Passed on as ShutdownWhenFail in the generated license startup code.
        /// </summary>
        private bool m_LicenseFailShutDown;
        private bool m_setCOMRegistration;
        private bool m_setDebugApplication;
        private bool m_blnAutoFixReferenceLink;
        private ArcGISProduct m_targetProduct;
        private ArcGISApp m_targetApp;
        #endregion

        #region IWizard Members

        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            // Only new-project runs are supported; any other run kind backs out of the template.
            if (runKind != WizardRunKind.AsNewProject) throw new WizardBackoutException();

            // Each flag comes from a custom parameter in the template's replacement dictionary, so
            // one wizard class serves templates that enable different steps.
            bool licenseInit = WizardParameterHelper.ParseCustomParam(replacementsDictionary, "$LicenseInit$");
            bool addReference = WizardParameterHelper.ParseCustomParam(replacementsDictionary, "$AddReference$");
            bool autoReference = WizardParameterHelper.ParseCustomParam(replacementsDictionary, "$AutoReference$");
            m_setCOMRegistration = WizardParameterHelper.ParseCustomParam(replacementsDictionary, "$RegisterForCOM$");
            m_setDebugApplication = WizardParameterHelper.ParseCustomParam(replacementsDictionary, "$SetDebugApp$");
            m_blnAutoFixReferenceLink = WizardParameterHelper.ParseCustomParam(replacementsDictionary, "$FixNativeLinks$");
            m_targetProduct = WizardParameterHelper.ParseArcGISProduct(replacementsDictionary);
            m_targetApp = WizardParameterHelper.ParseArcGISApp(replacementsDictionary);

            #region Check ArcGIS install
            // A missing SDK is only a warning: answering Yes continues, while any other answer
            // backs out.
            if (!InstallConfiguration.ArcGISSDKInstalled(m_targetProduct))
            {
                DialogResult answer = WarningUIHelper.ShowUIShellWarning(string.Format(ArcGISIntegration.GetResourceString("TemplateWarningMissingArcGIS"), Environment.NewLine),
                    ArcGISIntegration.GetResourceString("ProjectWizardTitle"), "", automationObject as DTE);
                if (answer != DialogResult.Yes) throw new WizardBackoutException();
            }
            #endregion

            #region Initialize private members
            // Reset before the dialog so that a run without it leaves no selections, and the
            // license code and reference steps are skipped later.
            m_selectedAssemblies = null;
            m_selectedLicenseExtensions = m_selectedLicenseProducts = null;
            m_LicenseFailShutDown = false;
            #endregion

            #region Read ArcGIS settings
            if (licenseInit || addReference)
            {
                string packageXMLDir = PackageUtility.SDKPackageXMLDir;
                // Both XML files must exist in the SDK package folder before the dialog can be
                // shown; if either is missing, a message is shown and the template backs out.
                bool xmlExists = System.IO.File.Exists(Path.Combine(packageXMLDir, "assemblyGroups_Extension.xml")) &&
                    File.Exists(Path.Combine(packageXMLDir, "licenseinfo.xml"));
                if (!xmlExists)
                {
                    WarningUIHelper.XmlFilesNotFoundMessage(null);
                    throw new WizardBackoutException();
                }
                ProjTemplateOptions options = new ProjTemplateOptions();
                DTE dte = automationObject as DTE;
                options.IDE = dte;
                // The dialog is parented to the IDE main window and shows only the sections turned
                // on by the template flags.
                DialogResult rst = options.ShowTemplateOption(dte.MainWindow.HWnd, licenseInit, addReference, autoReference,
                    m_targetProduct, m_targetApp);
                // Any result other than OK cancels creation of the whole project.
                if (rst != DialogResult.OK)
                {
                    throw new WizardCancelledException();
                }
                // Copy only the selections for the sections the dialog was asked to show.
                if (addReference) m_selectedAssemblies = options.SelectedAssemblies;
                if (licenseInit)
                {
                    m_selectedLicenseProducts = options.SelectedProducts;
                    m_selectedLicenseExtensions = options.SelectedExtensions;
                    m_LicenseFailShutDown = options.ShutDownAppWithLicFail;
                }
            }
            #endregion
        }

        public void BeforeOpeningFile(ProjectItem projectItem)
        {
            // empty
        }

        public void ProjectFinishedGenerating(Project project)
        {
            #region Register for COM interop
            // Every step below reads fields set in RunStarted, so this method depends on
            // RunStarted having run first.
            if (m_setCOMRegistration)
            {
                DTEProperties.RegisterForCOMInterop(project, true);
            }
            #endregion

            #region Set debug application (if debug type is executable)
            // The executable name is the enum value's name plus ".exe", joined to the ArcGIS
            // install bin folder; Unknown is skipped.
            if (m_setDebugApplication && !m_targetApp.Equals(ArcGISApp.Unknown))
            {
                string path = Path.Combine(InstallConfiguration.ArcGISInstallBin, m_targetApp + ".exe");
                DTEProperties.SetupDebugApplication(project, Path.GetFullPath(path));
            }
            #endregion

            // Set when references or license code were added, so the references node is collapsed
            // only after something changed it.
            bool collapseReferences = false;
            #region Add Reference
            if (m_selectedAssemblies != null && m_selectedAssemblies.Length > 0)
            {
                StringCollection selAssemblies = new StringCollection();
                selAssemblies.AddRange(m_selectedAssemblies);
                IDEWorker.AddReferences(project, selAssemblies, true/*IMPORTANT*/);
                collapseReferences = true;
            }
            #endregion

            #region Fix native linked files
            if (m_blnAutoFixReferenceLink)
            {
                LinkFileUtility.RepairBrokenDllLinks(project, true);
            }
            #endregion

            prjOutputType prjType = DTEProperties.ProjectOutputType(project);
            #region Add license initialization code
            // License code is added only to projects whose output type is not a class library, and
            // only when at least one product was selected.
            if (prjType != prjOutputType.prjOutputTypeLibrary && m_selectedLicenseProducts != null && m_selectedLicenseProducts.Length > 0)
            {
                AOInitializeSymbol iniSymbol = new AOInitializeSymbol();
                // Look up any existing startup code first, then fill in a new StartUp part with
                // the chosen products, extensions and shutdown flag; EraseCodeFirst is false.
                LicenseCodeParts codeParts = iniSymbol.StartupCodeLookup(project, true);
                codeParts.EraseCodeFirst = false;
                codeParts.StartUp = new StartupCodePart();
                codeParts.StartUp.ProductCodes = m_selectedLicenseProducts;
                codeParts.StartUp.ExtensionCodes = m_selectedLicenseExtensions;
                codeParts.StartUp.ShutdownWhenFail = m_LicenseFailShutDown;
                iniSymbol.AddAOInitializeCode(project, codeParts);
                collapseReferences = true;
            }
            #endregion

            #region Collapse managed references
            if (collapseReferences)
            {
                // A failure to collapse is only traced and does not fail the wizard, because the
                // project has already been generated.
                try
                {
                    IDEWorker.CollapseAddReference(project.DTE, project);
                }
                catch (System.Exception e)
                {
                    Trace.WriteLine(e.Message);
                }
            }
            #endregion
        }

        public void RunFinished()
        {

        }


        /// <summary>
        /// Every template item is kept.
        /// </summary>
        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
        }

        #endregion
    }
}
