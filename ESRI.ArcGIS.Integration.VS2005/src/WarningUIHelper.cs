/*
 * Shows warning and error dialogs for the package and decides how a project item is removed.
 * DeleteProjectItem checks write access to an item's file and folder, then asks the user whether
 * to delete the file or only drop it from the project. The simple message methods load a resource
 * string, fill its placeholders with paths or package details, and hand it to ShowMessageBox,
 * which shows a Windows Forms error box. ShowUIShellWarning and ShowUIShellError show their box
 * through the IDE's IVsUIShell instead, so a help keyword can be attached.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel.Design;
using System.Resources;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace ESRI.ArcGIS.Integration.VS2005
{
    class WarningUIHelper
    {
        #region Delete Project items
        /// <summary>
        /// Looks only at the item's first file name, and offers deletion from disk only when both
        /// that file and its folder are writable.
        /// </summary>
        public static void DeleteProjectItem(ProjectItem pi)
        {
            string path = pi.get_FileNames(0);
            bool deleteItem = PackageUtility.FolderWritePermission(Path.GetDirectoryName(path)) && PackageUtility.FileWritePermission(path);
            // Without write access the only choice offered is exclusion through Remove, which
            // leaves the file on disk; answering No keeps the item in the project.
            if (!deleteItem)
            {
                string stringTemplate = ArcGISIntegration.GetResourceString("ExcludeItemWarning");
                // The resource template takes the item name as {0} and a line break as {1}.
                if (MessageBox.Show(string.Format(stringTemplate, pi.Name, Environment.NewLine), "Remove Project Item", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    pi.Remove();
            }//this item can be removed from the project
            else
            {
                string stringTemplate = ArcGISIntegration.GetResourceString("ProjectItemDelete");
                // Yes removes the item from the project and the disk, while No still takes it out
                // of the project, so the item leaves the project either way.
                if (MessageBox.Show(string.Format(stringTemplate, pi.Name, Environment.NewLine), "Remove Project Item", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    pi.Delete();
                else //Item("Reference").Remove will delete the item from the project, but will not delete the file from the file system.
                    pi.Remove();
            }//this item can be removed from the project and the file system
        }
        #endregion

        public static void XmlFilesNotFoundMessage(string title)
        {
            String resourceString = ArcGISIntegration.GetResourceString("XMLFileNotFound");
            string packageXMLDir = PackageUtility.SDKPackageXMLDir;
            // Fills {0} with the SDK XML folder, {1} with the package name, {2} with the website
            // and {3} with a line break.
            string message = string.Format(resourceString, packageXMLDir, PackageUtility.PackageName, InstallConfiguration.EDNWebSite, Environment.NewLine);

            ShowMessageBox(message, title);
        }

        public static void UnsupportedLanguageMessage(string title)
        {
            string message = ArcGISIntegration.GetResourceString("UnsupportedLanguageDescription");

            ShowMessageBox(message, title);
        }

        public static void ReadPermissionDenied(string path, string title)
        {
            string message = ArcGISIntegration.GetResourceString("NoReadAccess");
            message = string.Format(message, path);

            ShowMessageBox(message, title);
        }

        public static void WritePermissionDenied(string path, string title)
        {
            string message = ArcGISIntegration.GetResourceString("NoWriteModifyAccess");
            message = string.Format(message, path);

            ShowMessageBox(message, title);
        }

        public static void NoArcGISInstalledMessage(string title)
        {
            string message = ArcGISIntegration.GetResourceString("ErrorNoArcGIS");

            ShowMessageBox(message, title);
        }

        public static void TemplateDirectoryNotFound(string path, string title)
        {
            String message = ArcGISIntegration.GetResourceString("TemplatePathNotFound");
            message = string.Format(message, path);

            ShowMessageBox(message, title);
        }

        private static void ShowMessageBox(string message, string title)
        {
            // A null or empty title falls back to the package name, so the box always carries a
            // caption.
            if (title == null || title == string.Empty)
                title = PackageUtility.PackageName;

            System.Windows.Forms.MessageBox.Show(
                message,
                title,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        /// <summary>
        /// Returns Yes only when the shell service is found and the user picks Yes; a missing shell
        /// gives No, so callers treat it as a refusal.
        /// </summary>
        public static DialogResult ShowUIShellWarning(string message, string title, string helpKeyword, DTE ide)
        {
            IVsUIShell uiShell = IDEWorker.GetUIShell(ide);
            if (uiShell != null)
            {
                Guid clsid = Guid.Empty;
                int result;
                uiShell.ShowMessageBox(
                    0,
                    ref clsid,
                    title,
                    message,
                    helpKeyword,
                    (uint)0, //ID of the help topic, messagebox has no such topic.
                    OLEMSGBUTTON.OLEMSGBUTTON_YESNO,
                    OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST,
                    OLEMSGICON.OLEMSGICON_WARNING,
                    0, //this parameter is reseved by the system.
                    out result);
                // The shell reports the Win32 button code, and DialogResult.Yes has the same value
                // 6, so the cast compares like with like.
                if (result == (int)DialogResult.Yes)
                    return DialogResult.Yes;
            }
            return DialogResult.No;
        }

        /// <summary>
        /// Returns nothing, and when no shell service is found no box appears at all.
        /// </summary>
        public static void ShowUIShellError(string message, string title, string helpKeyword, DTE ide)
        {
            IVsUIShell uiShell = IDEWorker.GetUIShell(ide);
            if (uiShell != null)
            {
                Guid clsid = Guid.Empty;
                int result;
                uiShell.ShowMessageBox(
                    0,
                    ref clsid,
                    title,
                    message,
                    helpKeyword,
                    (uint)0, //ID of the help topic, messagebox has no such topic.
                    OLEMSGBUTTON.OLEMSGBUTTON_OK,
                    OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST,
                    OLEMSGICON.OLEMSGICON_CRITICAL,
                    0, //this parameter is reseved by the system.
                    out result);
            }
        }

    }
}
