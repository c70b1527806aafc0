// Stand-in for Visual Studio's template wizard interface (not served; see README: stubs/). The host
// calls a template's IWizard; only the members the package uses are here.
using System;
using System.Collections.Generic;
using EnvDTE;

namespace Microsoft.VisualStudio.TemplateWizard
{
    public enum WizardRunKind
    {
        AsNewItem = 1,
        AsNewProject = 2
    }

    public interface IWizard
    {
        void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams);
        void ProjectFinishedGenerating(Project project);
        void ProjectItemFinishedGenerating(ProjectItem projectItem);
        bool ShouldAddProjectItem(string filePath);
        void BeforeOpeningFile(ProjectItem projectItem);
        void RunFinished();
    }

    /// <summary>Thrown by a wizard to back out of the template silently.</summary>
    public class WizardBackoutException : Exception
    {
    }

    /// <summary>Thrown by a wizard when the user cancels.</summary>
    public class WizardCancelledException : Exception
    {
    }
}
