using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.TemplateWizard;

namespace ESRI.ArcGIS.Integration.VS2005
{
    /// <summary>
    /// The item template wizard that starts the add-class wizard: the user picks the base
    /// component before the item is added, and the class the template adds is then built from it.
    /// </summary>
    [ComVisible(false)]
    class AddClassItemWizard : IWizard
    {
        private AddClassWizard m_wizard;

        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            if (runKind != WizardRunKind.AsNewItem) throw new WizardBackoutException();

            m_wizard = new AddClassWizard();
            m_wizard.IDE = automationObject as DTE;
            if (m_wizard.PrepareWizard() != DialogResult.OK)
            {
                m_wizard.Dispose();
                m_wizard = null;
                throw new WizardCancelledException();
            }
        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
            // The class the item template added is the first one of its file.
            ArrayList classes = IDEWorker.GetCodeClasses(projectItem, false);
            if (m_wizard != null && classes.Count > 0)
                m_wizard.AddClass((CodeClass)classes[0]);
        }

        public void ProjectFinishedGenerating(Project project)
        {
        }

        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }

        public void BeforeOpeningFile(ProjectItem projectItem)
        {
        }

        public void RunFinished()
        {
            if (m_wizard != null)
            {
                m_wizard.Dispose();
                m_wizard = null;
            }
        }
    }
}
