/*
 * Visual Studio package that registers six menu commands and reacts to IDE events to help with
 * projects that use the ArcGIS SDK. Each command pairs a BeforeQueryStatus handler, which sets
 * Visible and Enabled from the selected project's kind, output type and files, with a callback
 * that checks m_bArcGISPresent and then opens a dialog or edits the project. Build, solution and
 * project-item events from DTE repair broken DLL links before each project builds and add using
 * directives to new code files. The DTE object comes lazily through the IDE property, and dialogs
 * are cached in fields, reused across calls and released in Dispose. Everything starts in
 * Initialize, which the shell calls once the package is sited.
 */
using EnvDTE;
using EnvDTE80;
using Microsoft.Win32;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Globalization;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using ESRI.ArcGIS.Integration.VS2005.DeployLinkedFile;

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>
	/// The option page registered here under "Projects" and "ArcGISOptions" is the same category
	/// and page that AddUsingStatementsForNewItems reads back through DTE.get_Properties. The menu
	/// resource entry supplies the command table whose IDs AddCommand wires up.
	/// </summary>
	[InstalledProductRegistration(true, "", "", "")]
	[PackageRegistration(UseManagedResourcesOnly = true, 
		RegisterUsing=RegistrationMethod.CodeBase)]
	[ProvideMenuResource(1000, 1)] 
	[DefaultRegistryRootAttribute(@"Microsoft\VisualStudio\8.0Exp")]  
	[System.Runtime.InteropServices.Guid("f573afd7-f59b-4058-8876-709da3af4a82")]
	[ProvideOptionPageAttribute(typeof(ArcGISToolOption), "Projects", "ArcGISOptions",0,107,true)]
	[ProvideLoadKey("Standard","1.0", "ArcGISIntegration", "ESRI",106)]
	[ProvideToolboxItems(1)]

	[ComVisible(true)]
	public sealed class ArcGISIntegration : Package, IVsInstalledProduct                                     
	{
#region Constructor, Destructor, Public methods

		/// <summary>
		/// No work is done here, because GetService gives results only after the shell has sited
		/// the package; all setup waits for Initialize.
		/// </summary>
		public ArcGISIntegration()
		{
		}

        /// <summary>
        /// Called by the shell when the package is sited: creates the commands, hooks the toolbox,
        /// build, solution and project item events and prepares the error list.
        /// </summary>
        protected override void Initialize()
        {
            // base.Initialize runs first so the package's service provider is ready for the
            // GetService calls that follow.
            base.Initialize();

            // The shell raises these two events when the toolbox is first set up or upgraded; both
            // handlers route to the shared m_toolboxConfig helper.
            this.ToolboxInitialized += new EventHandler(OnToolboxInitialized);
            this.ToolboxUpgraded += new EventHandler(OnToolboxUpgraded);
            this.m_errorProv = new ErrorListProvider(this);
            // The SDK check runs once, at load. Every command callback tests this flag, so a
            // change in the install is seen only after the package loads again.
            this.m_bArcGISPresent = InstallConfiguration.ArcGISSDKInstalled(ArcGISProduct.Unknown);

            // If the menu command service is unavailable, no commands are added and the menu
            // entries get neither callbacks nor query-status handlers.
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (mcs != null)
            {
                // The reference command and the GP toolbox command share
                // solutionContextItem_BeforeQueryStatus, so both appear for exactly the same
                // project kinds.
                AddCommand(mcs, PkgCmdIDList.cmdidArcGISRef, ArcGISReferenceCallback, solutionContextItem_BeforeQueryStatus);
                AddCommand(mcs, PkgCmdIDList.cmdidCategory, ComponentCategoryCallBack, componentCategory_BeforeQueryStatus);
                AddCommand(mcs, PkgCmdIDList.cmdidLicense, LicenseCallBack, licenseChecking_BeforeQueryStatus);
                AddCommand(mcs, PkgCmdIDList.cmdidGPToolbox, ArcGISToolboxCallback, solutionContextItem_BeforeQueryStatus);
                AddCommand(mcs, PkgCmdIDList.cmdidUsingDirectives, UsingDirectiveCallback, insertUsingItem_BeforeQueryStatus);
                AddCommand(mcs, PkgCmdIDList.cmdidIdentityImpersonation, ImpersonationCallback, projectMenuItem_BeforeQueryStatus);
            }

            DTE ide = this.IDE;
            if (ide != null)
            {
                // The Events2, BuildEvents and SolutionEvents objects are stored in fields rather
                // than locals; a DTE event object that is no longer referenced can be collected,
                // after which its handlers stop firing.
                this.m_evnts = (Events2)ide.Events;
                this.m_Buildevnts = this.m_evnts.BuildEvents;
                this.m_Buildevnts.OnBuildBegin += new _dispBuildEvents_OnBuildBeginEventHandler(Buildevnts_OnBuildBegin);
                this.m_Buildevnts.OnBuildProjConfigBegin += new _dispBuildEvents_OnBuildProjConfigBeginEventHandler(BuildEvents_OnBuildProjConfigBegin);
                this.m_Solnevents = this.m_evnts.SolutionEvents;
                this.m_Solnevents.ProjectAdded += new _dispSolutionEvents_ProjectAddedEventHandler(SolutionEvents_ProjectAdded);
                // AfterClosing drops m_prjItemEvents and Opened calls HookProjectItemEvents again,
                // so the ItemAdded handler is attached afresh for each solution.
                this.m_Solnevents.AfterClosing += new _dispSolutionEvents_AfterClosingEventHandler(m_Solnevents_AfterClosing);
                this.m_Solnevents.Opened += new _dispSolutionEvents_OpenedEventHandler(HookProjectItemEvents);
                // Called once directly so item events are hooked even when no Opened event follows
                // the package load.
                HookProjectItemEvents();
            }
        }

        /// <summary>
        /// All commands share the guidArcGISIntegrationCmdSet GUID and differ only by ID. The shell
        /// raises BeforeQueryStatus before it shows the command, so the handler's Visible and
        /// Enabled settings are current each time a menu opens.
        /// </summary>
        private static void AddCommand(OleMenuCommandService mcs, uint commandId, EventHandler callback, EventHandler beforeQueryStatus)
        {
            OleMenuCommand command = new OleMenuCommand(callback, new CommandID(GuidList.guidArcGISIntegrationCmdSet, (int)commandId));
            command.BeforeQueryStatus += beforeQueryStatus;
            mcs.AddCommand(command);
        }
        /// <summary>
        /// Being static and using GetGlobalService, this works without a package instance. The
        /// shell's resource manager is tried first with the package GUID; on any failure the
        /// embedded PackageResources are read. If neither source has the name,
        /// ResourceManager.GetString returns null and so does this method.
        /// </summary>
        public static string GetResourceString(string resourceName)
        {
            string resource = string.Empty;

            IVsResourceManager resourceManager = (IVsResourceManager)GetGlobalService(typeof(SVsResourceManager));
            if (resourceManager != null)
            {
                // Type.GUID yields the value from the Guid attribute on the class, which is the
                // identity the shell knows the package by.
                Guid packageGuid = typeof(ArcGISIntegration).GUID;
                // Any result other than S_OK means the shell could not supply the string, so the
                // local resources are tried instead.
                int hr = resourceManager.LoadResourceString(ref packageGuid, -1, resourceName, out resource);
                if (hr == VSConstants.S_OK)
                {
                    return resource;
                }
            }

            //Load resource directly if we cannot find it via IVsResourceManager.
            //use newer version with assembly resources directly
            System.Resources.ResourceManager rm = new System.Resources.ResourceManager("ESRI.ArcGIS.Integration.VS2005.PackageResources", System.Reflection.Assembly.GetExecutingAssembly());
            resource = rm.GetString(resourceName);
            return resource;
        }


        /// <summary>
        /// Helper to actually retrieve the localized string for the passed in ID.
        /// </summary>
        /// <param name="resourceID">
        /// Integer type literal.
        /// </param>
        /// <returns>
        /// Localized string referenced by the ID.
        /// </returns>
        public static string GetResourceString(int resourceID)
        {
            // The ID is turned into a named lookup by prefixing '#': for example 106 becomes
            // "#106", which then goes through the string overload above.
            return GetResourceString(string.Format("#{0}", resourceID));
        }
        /// <summary>
        /// DTE is fetched on first use and cached in m_dte. A null result is not cached, so a later
        /// call tries GetService again.
        /// </summary>
        private DTE IDE
        {
            get
            {
                if (this.m_dte == null)
                    this.m_dte = (DTE)GetService(typeof(DTE));
                return this.m_dte;
            }
        }
       
		/// <summary>
		/// Dialogs and the toolbox helper are released whether or not disposing is true; only the
		/// trace message and GC.SuppressFinalize depend on it.
		/// </summary>
		protected override void Dispose(bool disposing)		
		{
            if (this.m_refDlg != null && !this.m_refDlg.IsDisposed)
            {
                // PersistSettings must come before Dispose so the reference dialog's state is
                // saved while the form is still usable.
                this.m_refDlg.PersistSettings();
                this.m_refDlg.Dispose();
                this.m_refDlg = null;
            }
            if (this.m_catDlg != null && !this.m_catDlg.IsDisposed)
            {
                this.m_catDlg.Dispose();
                this.m_catDlg = null;
            }

            if (this.m_toolboxConfig != null)
            {
                this.m_toolboxConfig.Dispose();
                this.m_toolboxConfig = null;
            }

			// Clearing these fields drops the references that kept the DTE event objects, and with
			// them the subscriptions, alive.
			this.m_dte = null;
			this.m_Buildevnts = null;
			this.m_Solnevents = null;
            this.m_evnts = null;
            this.m_prjItemEvents = null;

            this.m_errorProv = null;

            if (disposing)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, "Entering Dispose() of: {0}", this.ToString()));
                GC.SuppressFinalize(this);
            }
			base.Dispose(disposing);
		}
#endregion

		#region IVsInstalledProduct Members

		/// <summary>
		/// Resource ID 400 is reported for the splash bitmap; the method always returns S_OK.
		/// </summary>
		public int IdBmpSplash(out uint pIdBmp)
		{
			pIdBmp = 400;
			return VSConstants.S_OK;
		}



		/// <summary>
		/// Picks icon 400 when the DTE service is available and 401 otherwise.
		/// </summary>
		public int IdIcoLogoForAboutbox(out uint pIdIco)
		{
			DTE dte = this.IDE;
			if (dte != null)
				pIdIco = 400;
			else 
				pIdIco = 401;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The name, details and product ID all come from GetResourceString by string key; a key
		/// missing from both sources yields a null out value with S_OK.
		/// </summary>
		public int OfficialName(out string pbstrName)
		{
			pbstrName = GetResourceString("IDS_OFFICIALNAME");
			return VSConstants.S_OK;
		}

		public int ProductDetails(out string pbstrProductDetails)
		{
			pbstrProductDetails = GetResourceString("IDS_PRODUCTDETAILS");
			return VSConstants.S_OK;
		}

		public int ProductID(out string pbstrPID)
		{
			pbstrPID = GetResourceString("IDS_VERSION");
			return VSConstants.S_OK;
		}

		#endregion
        /// <summary>
        /// Creates the shared ToolboxItemHelper on first need, so the initialize and upgrade paths
        /// work on one instance. The toolbox services are passed as GetService returns them, which
        /// may be null.
        /// </summary>
        private void OnToolboxInitialized(object sender, EventArgs e)
        {
            IToolboxService ToolboxService = GetService(typeof(IToolboxService)) as IToolboxService;
            IVsToolbox ToolboxVs = GetService(typeof(IVsToolbox)) as IVsToolbox;

            if (m_toolboxConfig == null)
                m_toolboxConfig = new ToolboxItemHelper();
            m_toolboxConfig.InitiateToolbox(PackageUtility.IntegrationCommon, ToolboxService, ToolboxVs);
        }
        private void OnToolboxUpgraded(object sender, EventArgs e)
        {
            IToolboxService ToolboxService = GetService(typeof(IToolboxService)) as IToolboxService;
            IVsToolbox ToolboxVs = GetService(typeof(IVsToolbox)) as IVsToolbox;

            if (m_toolboxConfig == null)
                m_toolboxConfig = new ToolboxItemHelper();
            m_toolboxConfig.UpgradeToolbox(PackageUtility.IntegrationCommon, ToolboxService, ToolboxVs);
        }
        /// <summary>
        /// Asks the package obtained from the service provider to reset its toolbox items through
        /// ResetDefaults with the toolbox-items flag.
        /// </summary>
        private void ForceToolboxRefresh()
        {
            IVsPackage GACPackage = GetService(typeof(Package)) as IVsPackage;
            GACPackage.ResetDefaults((uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXITEMS);
        }
        /// <summary>
        /// Only regular C# and VB projects, device projects included and websites excluded, get
        /// their broken DLL links repaired when added to a solution.
        /// </summary>
        private void SolutionEvents_ProjectAdded(Project p)
        {
            if (!ValidProjectType(p, false,true)) return;

            LinkFileUtility.RepairBrokenDllLinks(p, false);
        }
        /// <summary>
        /// Only the field is cleared; the next Opened event makes HookProjectItemEvents fetch a new
        /// ProjectItemsEvents object.
        /// </summary>
        private void m_Solnevents_AfterClosing()
        {
            this.m_prjItemEvents = null;
        }
        /// <summary>
        /// Fetches the project item events afresh and hooks ItemAdded: at start, and when a
        /// solution opens after the one they belonged to closed.
        /// </summary>
        private void HookProjectItemEvents()
        {
            // The null test prevents a second ItemAdded subscription, since both Initialize and
            // the Opened event call this method.
            if (this.m_prjItemEvents != null) return;
            this.m_prjItemEvents = this.m_evnts.ProjectItemsEvents;
            this.m_prjItemEvents.ItemAdded += new _dispProjectItemsEvents_ItemAddedEventHandler(ProjectItemsEvents_ItemAdded);
        }
        /// <summary>
        /// Decides once per build whether links are repaired: a clean sets m_bRepairLink to false,
        /// and any other action sets it to true. Before the first build it keeps its default of
        /// false.
        /// </summary>
        private void Buildevnts_OnBuildBegin(vsBuildScope Scope, vsBuildAction Action)
        {
            Trace.WriteLine("Build Begin " + Action.ToString());
            this.m_bRepairLink = !(Action == vsBuildAction.vsBuildActionClean);
        }
        /// <summary>
        /// Runs before each project in the build, after OnBuildBegin has set m_bRepairLink. The
        /// project is looked up in the solution by the name string the event passes.
        /// </summary>
        private void BuildEvents_OnBuildProjConfigBegin(string Project, string ProjectConfig, string Platform, string SolutionConfig)
        {
            if (!this.m_bRepairLink) return;

            DTE ide = this.IDE;
            Project p = ide.Solution.Projects.Item(Project);
            if (p == null) return;

            if (!ValidProjectType(p, false, true)) return;
            LinkFileUtility.RepairBrokenDllLinks(p, false);
        }
        /// <summary>
        /// Only items with a code model qualify. If the option allows it, the ESRI cache namespaces
        /// recorded for the containing project are added as using statements. No statements are
        /// added when none are cached.
        /// </summary>
        private void ProjectItemsEvents_ItemAdded(ProjectItem ProjectItem)
        {
            if (ProjectItem.FileCodeModel != null)
            {
                string gCodeModelLanguage = ProjectItem.FileCodeModel.Language;
                // Because && binds tighter than ||, a C# file qualifies in any project, while a VB
                // file qualifies only inside a website project.
                if (ProjectItem.ContainingProject.Object is VsWebSite.VSWebSite &&
                    (gCodeModelLanguage == CodeModelLanguageConstants.vsCMLanguageCSharp || gCodeModelLanguage == CodeModelLanguageConstants.vsCMLanguageVB) ||
                     gCodeModelLanguage == CodeModelLanguageConstants.vsCMLanguageCSharp)
                {
                    // Reads the option page setting, which defaults to true when it cannot be
                    // read.
                    if (AddUsingStatementsForNewItems(IDE))
                    {
                        List<string> arrImports = AddReferences.GetESRICacheNamespaces(ProjectItem.ContainingProject);
                        if (arrImports != null && arrImports.Count > 0)
                        {
                            CodePump.AddUsingStatements(arrImports.ToArray(), ProjectItem, true);                            
                        }
                    }
                }
            }
        }
		#region Command handlers
        /// <summary>
        /// Used by the impersonation command; both exclude flags are false, so device and website
        /// projects can show the command.
        /// </summary>
        private void projectMenuItem_BeforeQueryStatus(object sender, EventArgs e)
        {
            MenuCommand mc = (MenuCommand)sender;
            PreliminaryProjectCheck(mc, false, false);
        }

        /// <summary>
        /// Hides the command when DTE cannot list active projects or lists none. Otherwise
        /// ShowCommand applies the ValidProjectType result. The selected project is returned even
        /// when invalid or null, so callers use it only after checking that mc.Visible and
        /// mc.Enabled are both true.
        /// </summary>
        private Project PreliminaryProjectCheck(MenuCommand cmd, bool excludeSmartDeviceProj, bool excludeWebsite)
        {
            DTE ide = this.IDE;
            Array activeProjects = null;
            try
            {
                // ActiveSolutionProjects can throw when no solution or project is loaded; the
                // catch turns that into a hidden command.
                activeProjects = (Array)ide.ActiveSolutionProjects;
            }
            catch
            {//No active project yet
                cmd.Visible = false;
                return null;
            }

            if (activeProjects.Length == 0)
            {//We cannot deal with this since some commands expect the focus of the selection is on a project in the solution
                cmd.Visible = false;
                return null;
            }

            // The false argument differs from the true used by the solution-context handlers; each
            // handler keeps its own choice.
            Project p = IDEWorker.GetSelectedProject(ide, false);

            bool valid = false;
            if (p != null)
            {
                valid = ValidProjectType(p, excludeSmartDeviceProj, excludeWebsite);
            }
            ShowCommand(ide, cmd, valid);
            return p;
        }
        /// <summary>
        /// Unlike PreliminaryProjectCheck it does not read ActiveSolutionProjects and never
        /// excludes device projects. It accepts C# and VB projects and the two extra kind strings,
        /// and it recognises websites only by the VSWebSite object, not by kind string.
        /// </summary>
        private void solutionContextItem_BeforeQueryStatus(object sender, EventArgs e)
        {
            MenuCommand mc = (MenuCommand)sender;
            DTE ide = (DTE)this.GetService(typeof(DTE));

            Project p = IDEWorker.GetSelectedProject(ide,true);
            
            bool valid = false;
            if (p != null)
            {
                if (p.Object is VSLangProj.VSProject)
                {//Regular projects
                    //Allow C# and vb.net projects, desktop or smart device, only
                    if (p.Kind == VSLangProj.PrjKind.prjKindCSharpProject || p.Kind == VSLangProj.PrjKind.prjKindVBProject ||
                        p.Kind == "{20D4826A-C6FA-45db-90F4-C717570B9F32}" || p.Kind == "{CB4CE8C6-1BDB-4dc7-A4D3-65A1999772F8}")
                    {
                        valid = true;
                    }
                }
                else if (p.Object is VsWebSite.VSWebSite)
                {//Website projects
                    valid = true;
                }
            }
            ShowCommand(ide, mc, valid);
        }
        /// <summary>
        /// An invalid command is hidden and its Enabled state is left as it was. A valid command is
        /// shown and is enabled unless the IDE is in debug mode, so it stays visible but greyed out
        /// while debugging.
        /// </summary>
        private void ShowCommand(DTE ide, MenuCommand cmd, bool valid)
        {
            if (!valid)
            {
                cmd.Visible = false;
                return;
            }

            cmd.Visible = true;
            bool bDebugMode = ide.Mode == vsIDEMode.vsIDEModeDebug;

            cmd.Enabled = !bDebugMode;
        }
        /// <summary>
        /// Device and website projects are excluded. For the rest, a library output type disables
        /// the command; other output types need licenseinfo.xml in PackageUtility.SDKPackageXMLDir.
        /// </summary>
        private void licenseChecking_BeforeQueryStatus(object sender, EventArgs e)
        {
            MenuCommand mc = (MenuCommand)sender;
            Project p = PreliminaryProjectCheck(mc, true,true);
            if (mc.Visible && mc.Enabled)
            {
                if (DTEProperties.ProjectOutputType(p) == VSLangProj.prjOutputType.prjOutputTypeLibrary)
                {
                    mc.Enabled = false;
                }
                else
                {//License file needs to be in the solution working dir in order for this command to work: Add license information
                    if (!File.Exists(Path.Combine(PackageUtility.SDKPackageXMLDir, "licenseinfo.xml")))
                    {
                        mc.Enabled = false;
                    }
                }
            }
        }
        /// <summary>
        /// The command stays enabled only when the selected items hold at least one class that
        /// IDEWorker.HasEligibleCOMClass accepts and compcat.xml is present in SDKPackageXMLDir.
        /// </summary>
        private void componentCategory_BeforeQueryStatus(object sender, EventArgs e)
        {
            MenuCommand mc = (MenuCommand)sender;
            PreliminaryProjectCheck(mc, true,true);
            if (mc.Visible && mc.Enabled)//Proceed only if the project is valid and active
            {
                DTE ide = (DTE)this.GetService(typeof(DTE));
                ProjectItems pis = IDEWorker.GetSelectedProjectItems(ide);
                if (pis == null || IDEWorker.HasEligibleCOMClass(pis) == false)
                {
                    mc.Enabled = false;
                }
                else
                {//compcat file needs to be in the solution working dir in order for this command to work: Add component category
                    if (!File.Exists(Path.Combine(PackageUtility.SDKPackageXMLDir, "compcat.xml")))
                    {
                        mc.Enabled = false;
                        return;
                    }
                    mc.Enabled = true;
                }
            }
        }
        /// <summary>
        /// Hidden by default. It is shown only for documents whose language is "Basic" or "CSharp"
        /// and whose BuildAction property converts to 1, and it is disabled in debug mode. This
        /// handler does not consult m_bArcGISPresent; the callback does.
        /// </summary>
        private void insertUsingItem_BeforeQueryStatus(object sender, System.EventArgs e)
        {
            MenuCommand mc = (MenuCommand)sender;
            DTE ide = this.IDE;
            mc.Visible = false;
            if(ide.ActiveDocument.Language == "Basic" || ide.ActiveDocument.Language == "CSharp")
            {
                Property pt = ide.ActiveDocument.ProjectItem.Properties.Item("BuildAction");
                if (pt != null)
                {
                    int itemType = Convert.ToInt32(pt.Value);
                    if (itemType == 1)
                    {
                        mc.Visible = true;
                        mc.Enabled = ide.Mode != vsIDEMode.vsIDEModeDebug;
                    }
                }
            }
        }
        /// <summary>
        /// Acts only on website projects; for any other selection the command does nothing. On OK
        /// the dialog's user, password, domain and encryption choice go to
        /// WebConfigManager.UpdateIdentity, and a false result raises a shell error message.
        /// Cancelling leaves the project untouched.
        /// </summary>
        private void ImpersonationCallback(object sender, System.EventArgs e)
        {
            DTE ide = this.IDE;
            Project p = IDEWorker.GetSelectedProject(ide,false);
            if (p.Object is VsWebSite.VSWebSite)
            {
                IdentityEditorForm dlg = new IdentityEditorForm();
                dlg.MessageBoxShell = (IVsUIShell)GetService(typeof(SVsUIShell));

                if (dlg.ShowDialog() != DialogResult.OK) return;
               
                WebConfigManager wcManager = new WebConfigManager(p);
                bool bSuccess = wcManager.UpdateIdentity(dlg.User, dlg.Password, dlg.Domain, dlg.EncryptIdentity);
                if (!bSuccess)
                {
                    WarningUIHelper.ShowUIShellError(ArcGISIntegration.GetResourceString("ImpersonationGeneralError"),
                            ArcGISIntegration.GetResourceString("ImpersonationDialog"), "", ide);
                }
            }
        }
       
        /// <summary>
        /// With an empty item collection, classes are gathered from the containing project, but
        /// only when the collection's parent item has a code model; otherwise they come from the
        /// selected items. The dialog opens only when at least one eligible class is found.
        /// </summary>
        private void ComponentCategoryCallBack(object sender, System.EventArgs e)
        {
            if (!this.m_bArcGISPresent)
            {
                WarningUIHelper.NoArcGISInstalledMessage(string.Empty);
                return;
            }
            DTE ide = this.IDE;
            ProjectItems pis = IDEWorker.GetSelectedProjectItems(ide);
            if (pis == null)
            {
                MessageBox.Show("Cannot find selected project or project items.", "Unknown error");
                return;
            }
            ArrayList eligibleClasses = null;
            if (pis.Count ==0)//Only selected project
            {
                if (((ProjectItem)pis.Parent).FileCodeModel != null)
                {
                    eligibleClasses = IDEWorker.EligibleCOMClasses(pis.ContainingProject);
                }
            }
            else
            {
                eligibleClasses = IDEWorker.EligibleCOMClasses(pis);
            }

            if (eligibleClasses != null && eligibleClasses.Count > 0)
            {
                // The registration dialog is created once and reused; its IDE is reassigned on
                // every call before DoRegistration runs.
                if (this.m_catDlg == null)
                {
                    this.m_catDlg = new AddRegistration();
                }
                this.m_catDlg.IDE = ide;
                this.m_catDlg.DoRegistration(ide, eligibleClasses, true);
            }
        }        
        /// <summary>
        /// The cached reference dialog is refilled for the currently selected project on every
        /// call, so reuse carries over settings but not another project's namespaces. Imports are
        /// written only when the dialog returns OK.
        /// </summary>
        private void ArcGISReferenceCallback(object sender, System.EventArgs e)
        {
            if (!this.m_bArcGISPresent)
            {
                WarningUIHelper.NoArcGISInstalledMessage(string.Empty);
                return;
            }
            DTE ide = this.IDE;
            Project p = IDEWorker.GetSelectedProject(ide,true);

            if (this.m_refDlg == null)
            {
                this.m_refDlg = new AddReferences(ArcGISProduct.Unknown,ArcGISApp.None, ide);
            }
            this.m_refDlg.FillNamespaceInfo(p, false);
            if (this.m_refDlg.ShowDialog() == DialogResult.OK)
            {
                this.m_refDlg.UpdateImportNamespaces(p);
            }
        }            

		/// <summary>
		/// A new form is built for each call. The selected project is read only after OK, and then
		/// the form's AssembliesToAdd are added to it.
		/// </summary>
		private void ArcGISToolboxCallback(object sender, EventArgs e)
		{
            if (!this.m_bArcGISPresent)
            {
                WarningUIHelper.NoArcGISInstalledMessage(string.Empty);
                return;
            }
            DTE ide = this.IDE;
            AddGPToolboxRef gpRefForm = new AddGPToolboxRef(ide);
            if (gpRefForm.ShowDialog() == DialogResult.OK)
            {
                Project p = IDEWorker.GetSelectedProject(ide, true);
                IDEWorker.AddReferences(p, gpRefForm.AssembliesToAdd, false);
            }
		}

        /// <summary>
        /// Looks up the project's entry point and any existing startup licensing code. Without an
        /// entry point, a single error task with a Help handler is listed. Otherwise the license
        /// dialog is prefilled from the found code, and on OK the chosen products, extensions and
        /// shutdown flag are written back through AddAOInitializeCode. The error list appears only
        /// when tasks exist.
        /// </summary>
        private void LicenseCallBack(object sender, System.EventArgs e)
        {
            if (!this.m_bArcGISPresent)
            {
                WarningUIHelper.NoArcGISInstalledMessage(string.Empty);
                return;
            }
            DTE ide = this.IDE;
            Project proj = IDEWorker.GetSelectedProject(ide,false);

            AOInitializeSymbol aoLookup = new AOInitializeSymbol();
            LicenseCodeParts codeParts = aoLookup.StartupCodeLookup(proj, false);
            // Earlier tasks are cleared first so the list shows only the outcome of this run.
            if (this.m_errorProv.Tasks.Count > 0)
                this.m_errorProv.Tasks.Clear();
            IVsSolution solution =(IVsSolution)GetService(typeof(SVsSolution));
            IVsHierarchy projectItem;
            // The hierarchy obtained here is set on every task, which ties each listed error to
            // this project.
            solution.GetProjectOfUniqueName(proj.UniqueName, out projectItem);
            if (codeParts.EntryPointClass == null)
            {
                ErrorTask newTask = new ErrorTask();
                newTask.Text = ArcGISIntegration.GetResourceString("LicenseInitStartupFailure");
                newTask.ErrorCategory = TaskErrorCategory.Error;                
                newTask.Help += new EventHandler(errorTask_Help);
                newTask.HierarchyItem = projectItem;
                this.m_errorProv.Tasks.Add(newTask);
            }
            else
            {
                AddLicense licenseDlg = new AddLicense();
                licenseDlg.IDE = this.IDE;
                licenseDlg.StartupObjectName = codeParts.EntryPointClass.FullName;
                // When no startup code exists yet, the dialog receives null product and extension
                // codes and a false shutdown flag.
                licenseDlg.PrepareLicenseOptions(ArcGISProduct.Unknown,
                        codeParts.StartUp?.ProductCodes, codeParts.StartUp?.ExtensionCodes, codeParts.StartUp != null && codeParts.StartUp.ShutdownWhenFail);
                if (licenseDlg.ShowDialog() == DialogResult.OK)
                {
                    // A StartupCodePart is created only after OK, so cancelling leaves codeParts
                    // unchanged.
                    if (codeParts.StartUp == null)
                        codeParts.StartUp = new StartupCodePart();

                    codeParts.StartUp.ShutdownWhenFail = licenseDlg.ShutDownApplication;
                    codeParts.StartUp.ProductCodes = licenseDlg.SelectedProducts;
                    codeParts.StartUp.ExtensionCodes = licenseDlg.SelectedExtensions;
                    List<ErrorTask> errors = aoLookup.AddAOInitializeCode(proj, codeParts);
                    foreach (ErrorTask error in errors)
                    {
                        error.HierarchyItem = projectItem;
                        this.m_errorProv.Tasks.Add(error);
                    }
                }
            }
            
            if (this.m_errorProv.Tasks.Count > 0)
            {
                this.m_errorProv.ForceShowErrors();
                m_errorProv.Show();
            }
        }
        private void errorTask_Navigate(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Opens the help topic for the startup-code failure through IDEWorker.ShowVSHelp.
        /// </summary>
        private void errorTask_Help(object sender, EventArgs e)
        {
            DTE ide = this.IDE;
            IDEWorker.ShowVSHelp(ide,
                   @"ms-help://ESRI.EDNv9.2/NET/5a8f79ef-88eb-4414-9907-3b13fe5c91f5.htm");            
        }

        /// <summary>
        /// If the project has no cached namespaces, the user is asked whether to collect them; on
        /// Yes the reference dialog runs for the document's project, and after OK the namespaces
        /// are read again. If they are still empty, nothing is inserted. The false flag differs
        /// from the true passed on item-added events.
        /// </summary>
        private void UsingDirectiveCallback(object sender, System.EventArgs e)
        {
            if (!this.m_bArcGISPresent)
            {
                WarningUIHelper.NoArcGISInstalledMessage(string.Empty);
                return;
            }

            DTE ide = this.IDE;
            Document curDoc = ide.ActiveDocument;
            List<string> namespaces = AddReferences.GetESRICacheNamespaces(curDoc.ProjectItem.ContainingProject);
            if (namespaces == null || namespaces.Count == 0)
            {//We probably need to import Cache namespace information first.
                if (WarningUIHelper.ShowUIShellWarning(ArcGISIntegration.GetResourceString("InsertNamespacePrompt"),
                    "ArcGIS using directives", "", ide) == DialogResult.Yes)
                {
                    if (this.m_refDlg == null)
                    {           
                        this.m_refDlg = new AddReferences(ArcGISProduct.Unknown, ArcGISApp.None, ide);
                    }
                    this.m_refDlg.FillNamespaceInfo(curDoc.ProjectItem.ContainingProject, true);
                    if (this.m_refDlg.ShowDialog() == DialogResult.OK)
                    {
                        this.m_refDlg.UpdateImportNamespaces(curDoc.ProjectItem.ContainingProject);
                        namespaces = AddReferences.GetESRICacheNamespaces(curDoc.ProjectItem.ContainingProject);
                    }
                }
            }
            if (namespaces != null && namespaces.Count > 0)
            {
                CodePump.AddUsingStatements(namespaces.ToArray(), curDoc.ProjectItem, false);
            }
        }        
		#endregion

        #region Helper Methods
        /// <summary>
        /// Returns false when the solution has no hierarchy for the project or the hierarchy is not
        /// aggregatable. Otherwise each ';'-separated entry of the aggregate type list is
        /// lower-cased and compared with the lower-cased text of subType.
        /// </summary>
        private bool CheckProjectSubtype(Project p, Guid subType)
        {//Return true if the passed in project has the project type specified by subType
            string subTypeString = subType.ToString().ToLower();

            IVsSolution solution = (IVsSolution)GetService(typeof(SVsSolution));
            IVsHierarchy project;
            solution.GetProjectOfUniqueName(p.UniqueName, out project);

            if (project == null) return false;

            Guid guid;
            project.GetGuidProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_TypeGuid, out guid);
            IVsAggregatableProject aggregateFlavors = project as IVsAggregatableProject;

            if (aggregateFlavors != null)
            {
                string projectTypeGuids;
                aggregateFlavors.GetAggregateProjectTypeGuids(out projectTypeGuids);
                string[] guids = projectTypeGuids.Split(';');
                foreach (string aggregateGuid in guids)
                {
                    if (aggregateGuid.ToLower() == subTypeString)
                    {//Found the match
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// For example, a website with excludeWebSite true gives false, and a device project with
        /// excludeSmartDeviceProj true returns false before its kind is checked. A project counts
        /// as a website either by its VSWebSite object or by its kind string.
        /// </summary>
        private bool ValidProjectType(Project p, bool excludeSmartDeviceProj, bool excludeWebSite)
        {//Return true if the project is a C# or vb.net (desktop or smart device) project, or a web project
            bool valid = false;
            if (p.Object is VSLangProj.VSProject)
            {//Regular projects
                if (excludeSmartDeviceProj && LinkFileUtility.IsDeviceProject(p))
                {//Do not allow any output DLLs to link under smart device projects
                    return false;
                }
                //Allow C# and vb.net projects, desktop or smart device
                if (p.Kind == VSLangProj.PrjKind.prjKindCSharpProject ||
                    p.Kind == VSLangProj.PrjKind.prjKindVBProject ||
                    p.Kind == "{20D4826A-C6FA-45db-90F4-C717570B9F32}" ||
                    p.Kind == "{CB4CE8C6-1BDB-4dc7-A4D3-65A1999772F8}")
                {
                    valid = true;
                }
            }
            else if (p.Object is VsWebSite.VSWebSite || p.Kind == "{E24C65DC-7377-472b-9ABA-BC803B73C61A}")
            {//Website projects
                if (!excludeWebSite)
                {
                    valid = true;
                }
            }
            return valid;
        }
        /// <summary>
        /// Reads the AutoNamespaceAddToNewFile property from the option page registered under the
        /// same "Projects" and "ArcGISOptions" names. A missing page or property falls back to
        /// true, so using statements are added by default.
        /// </summary>
        private bool AddUsingStatementsForNewItems(DTE ide)
        {
            Properties properties = ide.get_Properties("Projects", "ArcGISOptions");
            if (properties != null)
            {
                Property propWeb = properties.Item("AutoNamespaceAddToNewFile");
                if (propWeb != null)
                {//Saved value to the registry
                    return (bool)propWeb.Value;
                }
            }
            return true;
        }
        #endregion

        #region Miscellaneous
        private int ExportSettings(string pszCategoryGUID, IVsSettingsWriter pSettings)
        {
        
            throw new System.Exception("The method or operation is not implemented.");
        }
        private int ImportSettings(string pszCategoryGUID, IVsSettingsReader pSettings, uint flags, ref int pfRestartRequired)
        {
            
            throw new System.Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// Enumerates document window frames, fetching at most as many as DTE reports windows. It
        /// looks for a frame whose type property equals 1 and whose extensibility window object is
        /// the given window, returns that frame's document view as an IVsCodeWindow, and returns
        /// null when no frame matches.
        /// </summary>
        private IVsCodeWindow FindCodeWindow(Window window)
        {
            IVsUIShell shell = (IVsUIShell)GetService(typeof(SVsUIShell));
            IEnumWindowFrames wfEnum = null;
            IVsWindowFrame[] windowFrame = new IVsWindowFrame[window.DTE.Windows.Count];
            shell.GetDocumentWindowEnum(out wfEnum);
            uint fetched;
            wfEnum.Next(Convert.ToUInt32(window.DTE.Windows.Count), windowFrame, out fetched);
            for (int i = 0; i < fetched; i++)
            {
                object pvar;
                windowFrame[i].GetProperty((int)__VSFPROPID.VSFPROPID_Type, out pvar);
                if (pvar.Equals(1))
                {
                    object document = null;
                    windowFrame[i].GetProperty((int)__VSFPROPID.VSFPROPID_ExtWindowObject, out document);
                    if (document == window)
                    {
                        windowFrame[i].GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out pvar);
                        return pvar as IVsCodeWindow;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the text manager's active view for the first argument 1 with no buffer filter;
        /// the out value is returned as given.
        /// </summary>
        private IVsTextView FindTextView()
        {
            IVsTextManager textMan =
                GetService(typeof(SVsTextManager)) as IVsTextManager;
            
            IVsTextView textView;
            textMan.GetActiveView(1,null,out textView);
            return textView;
            
        }

        private void ExpansionManager()
        {            
            IVsTextManager textMan = (IVsTextManager)GetService(typeof(SVsTextManager));
            if (textMan != null)
            {
                IVsTextManager2 textMan2 = textMan as IVsTextManager2;

                IVsExpansionManager expMan = null;
                textMan2.GetExpansionManager(out expMan);                
                if (expMan != null)
                {
                    IVsTextView textView = this.FindTextView();
                    expMan.InvokeInsertionUI(null, null, System.Guid.Empty, null, 0,1,null, 0, 1, "Haha",">");
                }
            }            
        }
        #endregion

        #region Private Data Members
        /// <summary>
        /// Created lazily by both the reference and the using-directive callbacks, so the two share
        /// one dialog and its settings. Dispose persists those settings before releasing it.
        /// </summary>
        private AddReferences m_refDlg = null;
        private AddRegistration m_catDlg = null;
        /// <summary>
        /// Cached by the IDE property and cleared in Dispose.
        /// </summary>
        private DTE m_dte;
        /// <summary>
        /// The four event-object fields keep DTE event subscriptions alive; m_prjItemEvents is also
        /// reset per solution.
        /// </summary>
        private Events2 m_evnts;
        private BuildEvents m_Buildevnts;
        private SolutionEvents m_Solnevents;
        private ProjectItemsEvents m_prjItemEvents;
        /// <summary>
        /// Set by OnBuildBegin and read for every project configuration in the same build.
        /// </summary>
        private bool m_bRepairLink;
        /// <summary>
        /// Assigned once in Initialize and tested by each command callback before it does any work.
        /// </summary>
        private bool m_bArcGISPresent;

        /// <summary>
        /// Created on the first toolbox event and shared by the initialize and upgrade paths.
        /// </summary>
        private ToolboxItemHelper m_toolboxConfig;
        /// <summary>
        /// Holds the license command's error tasks, which are cleared at the start of each run.
        /// </summary>
        private ErrorListProvider m_errorProv;
        #endregion Private Data Members
    }
}//eof
