using System;
using System.Runtime.InteropServices;
using VSLangProj;
using VSLangProj80;
using VsWebSite;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvDTE;

namespace ESRI.ArcGIS.Integration.VS2005
{
    [ComVisible(false)]
    public class DTEProperties
    {
        /// <summary>
        ///     This is required on VB items such as Forms
        /// </summary>
        public static void SetAsEmbeddedResource(ProjectItem projItem)
        {
            // Failures are swallowed because some editions do not support this build action.
            try
            {
                // Embedded Resource may not be supported language -
                // such as VS2008 SP1 VB Express.
                Property ppTag = projItem.Properties.Item("BuildAction");
                ppTag.let_Value(prjBuildAction.prjBuildActionEmbeddedResource);
            }
            catch { }
        }

        /// <summary>
        ///     Should this be packaged as the file exists at compilation
        /// </summary>
        public static void SetCopyToOutputState(ProjectItem projItem, bool alwaysCopy)
        {
            try
            {
                Property ppTag = projItem.Properties.Item("BuildAction");
                // Copying to the output directory only applies here after the build action is set
                // to Content.
                ppTag.let_Value(prjBuildAction.prjBuildActionContent);
                Property ppCopyToOutput = projItem.Properties.Item("CopyToOutputDirectory");
                if (alwaysCopy)
                    ppCopyToOutput.let_Value(__COPYTOOUTPUTSTATE.COPYTOOUTPUTSTATE_Always);
                else
                    ppCopyToOutput.let_Value(__COPYTOOUTPUTSTATE.COPYTOOUTPUTSTATE_PreserveNewestFile);
            }
            catch { }
        }

        /// <summary>
        ///     Set and Get the Startup object for a project.
        /// </summary>
        public static string GetStartObject(Project proj)
        {
            Property pp = proj.Properties.Item("StartUpObject");
            // Throws if the project has no StartUpObject property or its value is null.
            return pp.Value.ToString();
        }

        public static void SetStartUpObject(Project proj, string obj)
        {
            // Projects without a StartUpObject property are left unchanged.
            try
            {
                Property pp = proj.Properties.Item("StartUpObject");
                pp.let_Value(obj);
            }
            catch { }
        }

        /// <summary>
        ///     Dealing with for example a web project
        /// </summary>
        public static string GetStartPage(Project proj)
        {
            if (ProjectType(proj).Equals(prjProjectType.prjProjectTypeWeb))
            {
                // Reads only the Debug and Any CPU configuration; other configurations are not
                // consulted.
                Properties props = proj.ConfigurationManager.Item("Debug", "Any CPU").Properties;
                Property pp = props.Item("StartPage");
                return pp.Value.ToString();
            }

            // Non-web projects give an empty string instead of a start page.
            return string.Empty;
        }

        public static void SetStartPage(Project proj, string startPage)
        {
            if (ProjectType(proj).Equals(prjProjectType.prjProjectTypeWeb))
            {
                Properties props = proj.ConfigurationManager.Item("Debug", "Any CPU").Properties;
                Property ppStart = props.Item("StartAction");
                // StartAction must select the start page before StartPage has any effect.
                ppStart.let_Value(0); //0 = startpage
                Property pp = props.Item("StartPage");
                pp.let_Value(startPage);
            }
        }

       

        /// <summary>
        ///     Same as the debug tab in the project properties form - to be set at design time of add in
        ///     Program -> full path of the host application executable
        /// </summary>
        public static void SetupDebugApplication(Project proj, string appPath)
        {
            List<Configuration> cfgList = new List<Configuration>();
            // A configuration missing from the project makes the lookup throw; it stays null and is
            // skipped by the null check below.
            Configuration pConfigDebug = null, pConfigRelease = null;
            try { pConfigDebug = proj.ConfigurationManager.Item("Debug", "Any CPU"); } catch { }
            try { pConfigRelease = proj.ConfigurationManager.Item("Release", "Any CPU"); } catch { }
            cfgList.Add(pConfigDebug);
            cfgList.Add(pConfigRelease);

            foreach (Configuration cfg in cfgList)
            {
                if (cfg != null)
                {
                    Properties pProps = cfg.Properties;
                    //-------------------------
                    // Set the Start Action Radio Button to be External Program
                    Property pStartAction = pProps.Item("StartAction");
                    if (pStartAction != null)
                        pStartAction.let_Value(prjStartAction.prjStartActionProgram);

                    // -------------------------
                    //Set the Application to be Launched - path and name
                    Property pStartProgram = pProps.Item("StartProgram");
                    if (pStartProgram != null)
                        pStartProgram.let_Value(appPath);
                }
            }
            cfgList.Clear();
        }

        /// <summary>
        ///     Set and Get the Default ns of a project (in the Properties form)
        /// </summary>
        public static string GetDefaultNamespace(Project proj)
        {
            Property pp = proj.Properties.Item("DefaultNamespace");
            return pp.Value.ToString();
        }

        public static void SetDefaultNamespace(Project proj)
        {
            Property pp = proj.Properties.Item("DefaultNamespace");
            string name = proj.Name;
            char[] cs = PackageUtility.InvalidNameChars;
            // Each invalid name character becomes an underscore, so a project named "My-App" gives
            // "My_App" if '-' is in the list.
            foreach (char c in cs) name = name.Replace(c, '_');
            pp.let_Value(name);
        }

        public static void SetDefaultNamespace(Project proj, string nmspace)
        {
            Property pp = proj.Properties.Item("DefaultNamespace");
            pp.let_Value(nmspace);
        }

        /// <summary>
        ///     So we can determine the output (Exe or Class Library)
        /// </summary>
        public static VSLangProj.prjOutputType ProjectOutputType(Project proj)
        {
            Property pp = proj.Properties.Item("OutputType");
            int a = Convert.ToInt32(prjOutputType.prjOutputTypeLibrary);
            int b = Convert.ToInt32(prjOutputType.prjOutputTypeWinExe);
            // Compared against boxed int values; anything that is neither Library nor WinExe is
            // reported as Exe.
            if (pp.Value.Equals(a))
                return prjOutputType.prjOutputTypeLibrary;
            else if (pp.Value.Equals(b))
                return prjOutputType.prjOutputTypeWinExe;

            return prjOutputType.prjOutputTypeExe;
        }

        /// <summary>
        ///     So we can determine the output (library or web site)
        /// </summary>
        public static VSLangProj.prjProjectType ProjectType(Project proj)
        {
            Property pp = proj.Properties.Item("ProjectType");
            int a = Convert.ToInt32(prjProjectType.prjProjectTypeLocal);
            // Any value other than Local, including unknown ones, is reported as Web.
            if (pp.Value.Equals(a))
                return prjProjectType.prjProjectTypeLocal;

            return prjProjectType.prjProjectTypeWeb;
        }

        public static void RegisterForCOMInterop(Project proj, bool reg)
        {
            // only applicable to class libraries
            if ((ProjectType(proj).Equals(prjProjectType.prjProjectTypeLocal))
                && ProjectOutputType(proj).Equals(prjOutputType.prjOutputTypeLibrary))
            {
                // Every configuration is set, not only the active one, so all builds agree.
                foreach (Configuration _config in proj.ConfigurationManager)
                {
                    // register the setting - may be platform dependant - goes into csproj (only property)
                    // Configuration-Release-(ActiveCfg|Platform)/(IsBuildable|IsDeployEnabled)/
                    Property regprop = _config.Properties.Item("RegisterForComInterop");
                    if (regprop != null)
                        regprop.let_Value(reg);
                }

                // ComVisible is set together with registration so the assembly's types are exposed
                // when it is registered.
                Property prop2 = proj.Properties.Item("ComVisible");
                if (prop2 != null)
                    prop2.let_Value(reg);
            }
        }

        public static CheckState GetRegisterForCOMInterop(Project proj)
        {
            if ((ProjectType(proj).Equals(prjProjectType.prjProjectTypeLocal))
                && ProjectOutputType(proj).Equals(prjOutputType.prjOutputTypeLibrary))
            {
                bool indeterm = false, registerme = false;
                bool first = true;

                foreach (Configuration _config in proj.ConfigurationManager)
                {
                    // Only buildable configurations count toward the combined state.
                    if (_config.IsBuildable)
                    {
                        Property regprop = _config.Properties.Item("RegisterForComInterop");
                        if (regprop != null)
                        {
                            bool regme = Convert.ToBoolean(regprop.Value);

                            if (first)
                            {
                                registerme = regme;
                                first = false;
                            }
                            else
                            {
                                // indeterm latches true once any later value differs from the
                                // running result; e.g. false then true gives Indeterminate, true
                                // then true gives Checked.
                                indeterm = (!indeterm) ? registerme != regme : indeterm;
                                // registerme becomes true once any configuration registers, and
                                // stays true.
                                registerme = registerme ? true : regme;
                            }
                        }
                    }
                }

                // With no readable configuration, registerme stays false and the result is
                // Unchecked.
                if (!registerme)
                    return CheckState.Unchecked;
                else if (!indeterm)
                    return CheckState.Checked;
                else
                    return CheckState.Indeterminate;
            }
            return CheckState.Unchecked;
        }
    }
}
