/*
 * Collects the non-abstract classes and structs that a project item's code model defines in the
 * project itself, optionally filtered by name. GetCodeClasses walks the file's top-level code
 * elements, looks one level into each namespace, and hands every candidate to
 * PassClassNameFiltering, which checks its kind and location and then compares its full name with
 * the filter. Anything reachable only through a namespace nested in another namespace is never
 * examined.
 */
using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;
using VSLangProj;
using VSLangProj80;
using System.Collections.Generic;

namespace ESRI.ArcGIS.Integration.VS2005
{
    [ComVisible(false)]
    public class ProjectItemUtility
    {
        /// <summary>
        ///     Given a project item - get the code class elements to choose from (with name filtering - not inc abstract classes)
        ///     (there should only be 1 class in a file)
        /// </summary>
        public static List<CodeElement> GetCodeClasses(ProjectItem projItem, string filterName, StringMatchingOptions matchFlag)
        {
            List<CodeElement> classes = new List<CodeElement>();
            // An item without a file code model, such as a non-code file, yields an empty list.
            if (projItem.FileCodeModel != null)
            {
                FileCodeModel2 fileCM = projItem.FileCodeModel as FileCodeModel2;
                foreach (CodeElement ce in fileCM.CodeElements)
                {
                    if (ce.Kind == vsCMElement.vsCMElementNamespace)
                    {
                        CodeNamespace cns = (CodeNamespace)ce;
                        foreach (CodeElement ce_child in cns.Members)
                        {
                            if (PassClassNameFiltering(ce_child, filterName, matchFlag))
                                classes.Add(ce_child);
                        }
                    }
                    else
                    {
                        if (PassClassNameFiltering(ce, filterName, matchFlag))
                            classes.Add(ce);
                    }
                }
            }

            return classes;
        }

        public static bool PassClassNameFiltering(CodeElement testElement, string filterName, StringMatchingOptions matchFlag)
        {
            bool passFiltering = false;
            // Structs pass whether or not they are abstract, while interfaces, enums and nested
            // namespaces fail here.
            bool isClass = testElement is CodeStruct || (testElement is CodeClass && !((CodeClass)testElement).IsAbstract);
            if (isClass && testElement.InfoLocation == vsCMInfoLocation.vsCMInfoLocationProject)
            {
                // A filter of only whitespace trims to empty, so every candidate passes.
                filterName = filterName.Trim();
                if (string.IsNullOrEmpty(filterName))
                {
                    passFiltering = true;
                }
                else
                {
                    string className = testElement.FullName;
                    // The longer string is searched for the shorter one, so a long filter can
                    // still match a short name: filter "Ns.Tool.Extra" against name "Ns.Tool"
                    // becomes a search of the filter for "Ns.Tool", and Start succeeds.
                    string stringToSearch = filterName.Length > className.Length ? filterName : className;
                    string stringToFind = filterName.Length > className.Length ? className : filterName;

                    // A match option not listed below leaves passFiltering false.
                    switch (matchFlag)
                    {
                        case StringMatchingOptions.Anywhere:
                            // Contains compares ordinally, so this option is case-sensitive,
                            // unlike the three below.
                            passFiltering = stringToSearch.Contains(stringToFind);
                            break;
                        case StringMatchingOptions.Start:
                            passFiltering = stringToSearch.StartsWith(stringToFind, System.StringComparison.InvariantCultureIgnoreCase);
                            break;
                        case StringMatchingOptions.End:
                            passFiltering = stringToSearch.EndsWith(stringToFind, System.StringComparison.InvariantCultureIgnoreCase);
                            break;
                        case StringMatchingOptions.Complete:
                            passFiltering = stringToSearch.Equals(stringToFind, System.StringComparison.InvariantCultureIgnoreCase);
                            break;
                    }
                }
            }

            return passFiltering;
        }        
    }

}
