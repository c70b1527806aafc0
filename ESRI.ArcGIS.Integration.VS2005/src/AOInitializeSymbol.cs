using EnvDTE;
using System.Collections.Specialized;
using EnvDTE80;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;

namespace ESRI.ArcGIS.Integration.VS2005
{
    /// <summary>
    /// A text range in a code document. An insertion point has EndPoint equal to StartPoint.
    /// IsEmpty checks only StartPoint, so EndPoint may still be null.
    /// </summary>
    class CodeBracket
    {
        public EnvDTE.TextPoint StartPoint;
        public EnvDTE.TextPoint EndPoint;
        public bool IsEmpty                
        {
            get { return StartPoint == null; }
        }
    }

    class StartupCodePart
    { 
        public CodeBracket Bracket; 
        public string[] ProductCodes;
        public string[] ExtensionCodes;
        public bool ShutdownWhenFail;
    }

    /// <summary>
    /// The license code of a project: where it starts and shuts down, its variable and class.
    /// EraseCodeFirst deletes the found code before new code is written.
    /// </summary>
    class LicenseCodeParts
    {
        public CodeElement EntryPointClass;
        public StartupCodePart StartUp;
        public CodeBracket Shutdown;
        public CodeVariable LicenseVariable;
        public ProjectItem LicenseInitializeClass;
        public bool EraseCodeFirst;
    }

    class AOInitializeSymbol
    {
        /// <summary>
        /// Any failure while resolving the enclosing function gives null instead of an exception.
        /// </summary>
        private CodeFunction GetFunctionAtPoint(TextPoint checkPoint)
        {
            try
            {
                CodeElement startup = checkPoint.get_CodeElement(vsCMElement.vsCMElementFunction);
                if (startup != null)
                    return (startup as CodeFunction);
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Removes the text between the two points. It does nothing for a null bracket, an empty
        /// bracket or a missing end point.
        /// </summary>
        private void DeleteCode(CodeBracket bracket)
        {
            if (bracket != null && !bracket.IsEmpty && bracket.EndPoint != null)
            {
                bracket.StartPoint.CreateEditPoint().Delete(bracket.EndPoint);
            }
        }

        // Modify symbol properties as required,
        public List<ErrorTask> AddAOInitializeCode(Project proj, LicenseCodeParts parts)
        {
            // A non-empty product code list inserts or updates the startup and shutdown code.
            // Otherwise existing code, the variable and the initializer item are removed. Failures
            // are returned as task list entries, not thrown.
            List<ErrorTask> tasks = new List<ErrorTask>();
            bool openUndoContextHere = false;
            
            // A context is opened only if none is open. When the caller already holds one, the
            // edits join it, and this method neither aborts nor closes it.
            if (!proj.DTE.UndoContext.IsOpen)
            {
                proj.DTE.UndoContext.Open("ArcGIS License Initialization", false);
                openUndoContextHere = true;
            }
            
            try
            {
                // Clearing both brackets after deleting the old code makes the branch below
                // rebuild them from the entry point.
                if (parts.EraseCodeFirst)
                {
                    DeleteCode(parts.StartUp.Bracket);
                    DeleteCode(parts.Shutdown); 
                    parts.StartUp.Bracket = null;
                    parts.Shutdown = null;
                }

                if (parts.StartUp.ProductCodes != null && parts.StartUp.ProductCodes.Length > 0)
                {
                    if (parts.StartUp.Bracket == null || parts.StartUp.Bracket.IsEmpty)
                    {
                        // both error patterns were not found, set up the brackets manually
                        parts.StartUp.Bracket = new CodeBracket();

                        CodeFunction startupFunction = null;

                        //check if it is VB
                        if (proj.Kind == VSLangProj.PrjKind.prjKindVBProject)
                        {
                            // For VB, the application startup event is preferred and Main is the
                            // fallback.
                            startupFunction = EntryExitCodePointHelper.GetVBAppStartup(parts.EntryPointClass as CodeClass, true);

                            // fall back to the Main method if there is no application startup event
                            if (startupFunction == null)
                            {
                                startupFunction = EntryExitCodePointHelper.GetMainMethod(parts.EntryPointClass, true);

                            }

                        }
                        else
                        {
                            startupFunction = EntryExitCodePointHelper.GetMainMethod(parts.EntryPointClass, true);
                        }

                        if (startupFunction != null)
                        {
                            parts.StartUp.Bracket.StartPoint = startupFunction.GetStartPoint(vsCMPart.vsCMPartBody);
                            // A bracket whose end equals its start is an insertion point, so
                            // ReplaceText later replaces nothing.
                            parts.StartUp.Bracket.EndPoint = parts.StartUp.Bracket.StartPoint;
                        }

                        //remove shutdown conditions already established if item has been toggled off and on during session.
                        if (parts.Shutdown != null)
                        {
                            if (parts.Shutdown.StartPoint != null && parts.Shutdown.EndPoint != null)
                            {
                                parts.Shutdown.StartPoint.CreateEditPoint().Delete(parts.Shutdown.EndPoint);
                            }
                            parts.Shutdown = null;
                        }
                    }

                    // A shutdown point is built only when none is known, including after the reset
                    // just above.
                    if (parts.Shutdown == null && parts.StartUp.Bracket != null)
                    {
                        // try to build a code block for the shutdown constructs
                        CodeBracket sd = new CodeBracket();

                        CodeFunction activeFunction = GetFunctionAtPoint(parts.StartUp.Bracket.StartPoint);

                        if (EntryExitCodePointHelper.MatchMainSignature(activeFunction)) // put shutdown after startup if the method is just Main()
                        {
                            EditPoint shutdownPoint = activeFunction.GetEndPoint(vsCMPart.vsCMPartBody).CreateEditPoint();
                            // When the closing line of Main holds text, for example "}", a blank
                            // line is opened above it so the shutdown code goes inside the body.
                            if (shutdownPoint.LineLength > 0) 
                            {
                                // insert a new line above the end of the method body
                                shutdownPoint.StartOfLine();
                                ((EditPoint2)shutdownPoint).InsertNewLine(1);
                                shutdownPoint.LineUp(1);
                                shutdownPoint.StartOfLine();
                            }

                            // if startup == end point of method (i.e. Main(...) { }) add a newline, or the shutdown point will go past the closing bracket
                            if (!shutdownPoint.GreaterThan(parts.StartUp.Bracket.EndPoint))
                            {
                                // For a body such as "Main() { }", the end of the body does not
                                // lie past the startup point. A new line is added so the shutdown
                                // point follows the startup code.
                                shutdownPoint.EndOfLine();
                                ((EditPoint2)shutdownPoint).InsertNewLine(1);
                            }

                            sd.StartPoint = shutdownPoint.CreateEditPoint();
                            sd.EndPoint = sd.StartPoint;
                        }
                        else
                        {
                            CodeFunction shutdownFunction = null;

                            // A shutdown point comes only from the VB shutdown event or the form
                            // Dispose. In any other case sd stays empty, nothing is inserted and
                            // the failure check below reports it.
                            if (EntryExitCodePointHelper.IsVBAppOnStartup(activeFunction))
                            {
                                // if this is a VB project we can try to see if VB had an application shutdown event to use
                                shutdownFunction = EntryExitCodePointHelper.GetVBAppShutdown(parts.EntryPointClass as CodeClass, true);
                            }
                            else if (EntryExitCodePointHelper.IsFormClass(parts.EntryPointClass as CodeClass))
                            {
                                // this is a form startup object, seek the form dispose function
                                shutdownFunction = EntryExitCodePointHelper.GetFormDispose(parts.EntryPointClass as CodeClass);
                            }
                            
                            // if we got to this point and no shutdown function is established then sd should be empty.
                            if (shutdownFunction != null)
                            {
                                sd.StartPoint = shutdownFunction.GetStartPoint(vsCMPart.vsCMPartBody);
                                sd.EndPoint = sd.StartPoint;
                            }
                        }

                        // Shutdown is always non-null after this, even when empty, so the IsEmpty
                        // check below can dereference it.
                        parts.Shutdown = sd;
                    }

                    if (!parts.StartUp.Bracket.IsEmpty && !parts.Shutdown.IsEmpty)
                    {

                        // get a handle to a class file, either use one found with variable or  create a new one
                        LicenseSymbolLookup lic = new LicenseSymbolLookup();
                        // The initializer class file is found through the existing variable or
                        // newly created. A null result skips all edits and ends in the failure
                        // report.
                        parts.LicenseInitializeClass = lic.AddLicenseInitializeClass(proj, parts.LicenseVariable);
 
                        if (parts.LicenseInitializeClass != null)
                        {
                            //make sure we have a reference to ESRI.ArcGIS.System.dll
                            StringCollection refs = new StringCollection();
                            refs.Add("ESRI.ArcGIS.System");
                            IDEWorker.AddReferences(proj, refs, false);

                            //build variable handling required code
                            CodeFunction startupFunction = GetFunctionAtPoint(parts.StartUp.Bracket.StartPoint);
                            CodeFunction shutdownFunction = GetFunctionAtPoint(parts.Shutdown.StartPoint);

                            // If either point does not lie inside a function, both brackets are
                            // cleared so the failure check reports it.
                            if (startupFunction == null || shutdownFunction == null)
                            {
                                parts.StartUp.Bracket = null;
                                parts.Shutdown = null;
                            }
                            else
                            {
                                //Warning handling for form type classes with OnLoad topic
                                if (EntryExitCodePointHelper.IsFormClass(parts.EntryPointClass as CodeClass))
                                {
                                    // The warning is added to the task list, but insertion still
                                    // goes ahead.
                                    if (EntryExitCodePointHelper.IsFormOnLoad(startupFunction))
                                    {
                                        ErrorTask t = new ErrorTask();
                                        t.ErrorCategory = TaskErrorCategory.Warning;
                                        t.Text = ArcGISIntegration.GetResourceString("LicenseInitFormOnLoadWarning");
                                        t.Document = startupFunction.ProjectItem.get_FileNames(0);
                                        t.Line = parts.StartUp.Bracket.StartPoint.Line;
                                        t.Column = parts.StartUp.Bracket.StartPoint.LineCharOffset;
                                        tasks.Add(t);
                                    }
                                }

                                // A new variable is created in the startup class when none exists.
                                // Otherwise the existing one is updated against the startup class.
                                if (parts.LicenseVariable == null)
                                {
                                    parts.LicenseVariable = lic.CreateInitializeVariable(startupFunction, "");
                                }
                                else
                                {
                                    lic.UpdateLicenseVariable(parts.LicenseVariable, startupFunction);
                                }
        
                                if (parts.LicenseVariable != null)
                                {

                                    // get the namespace into the file with a using statement
                                    CodePump.AddUsingStatements(new string[] { "ESRI.ArcGIS.esriSystem" }, startupFunction.ProjectItem, true);

                                    // KeepMarkers preserves markers in the replaced range, and
                                    // Autoformat formats the inserted text.
                                    int replaceOptions = (int)(vsEPReplaceTextOptions.vsEPReplaceTextKeepMarkers | vsEPReplaceTextOptions.vsEPReplaceTextAutoformat);
         
                                    // build startup code
                                    string startupCode = lic.ConstructStartupCode(startupFunction, parts.LicenseVariable, parts.StartUp.ProductCodes, parts.StartUp.ExtensionCodes, parts.StartUp.ShutdownWhenFail);
                                                
                                    // insert into startup location
                                    EditPoint startupStart = parts.StartUp.Bracket.StartPoint.CreateEditPoint();
                                    EditPoint startupEnd = parts.StartUp.Bracket.EndPoint.CreateEditPoint();
                                    // When text follows the end point, the line is split so the
                                    // replacement does not run into that text.
                                    if (!startupEnd.AtEndOfLine)
                                        ((EditPoint2)startupEnd).InsertNewLine(1);
                                                
                                    // This replaces the old startup block, or inserts at an empty
                                    // range, with the newly built code.
                                    startupStart.ReplaceText(parts.StartUp.Bracket.EndPoint, startupCode, replaceOptions);

                                    // get the namespace into the file with a using statement
                                    CodePump.AddUsingStatements(new string[] { "ESRI.ArcGIS.esriSystem" }, shutdownFunction.ProjectItem, true);

                                    // alter shutdown process code
                                    EditPoint shutdownStart = parts.Shutdown.StartPoint.CreateEditPoint();

                                    string shutdownCode = lic.ConstructShutdownCode(shutdownFunction, parts.LicenseVariable);

                                    //Insert a new line before inserting to not disturb indendt
                                    EditPoint shutdownEnd = parts.Shutdown.EndPoint.CreateEditPoint();
                                    // This split is done for the same reason as on the startup
                                    // side.
                                    if (!shutdownEnd.AtEndOfLine)
                                        ((EditPoint2)shutdownEnd).InsertNewLine(1);

                                    shutdownStart.ReplaceText(parts.Shutdown.EndPoint, shutdownCode, replaceOptions);

                                    // apply smart formatting after altering text, leave the specified point intact.
                                    parts.StartUp.Bracket.StartPoint.CreateEditPoint().SmartFormat(startupStart);
                                    parts.Shutdown.StartPoint.CreateEditPoint().SmartFormat(shutdownStart);

                                    // set focus on class window of where we began
                                    IDEWorker.ActivateCodeDocument(parts.EntryPointClass.ProjectItem, true);
                                }  
                            }
                        }  
                    }

                    // If any part is missing, a generic error is reported. The undo context is
                    // aborted only when this method opened it.
                    if ((parts.LicenseInitializeClass == null) || (parts.LicenseVariable == null) || (parts.StartUp.Bracket == null) || parts.StartUp.Bracket.IsEmpty || (parts.Shutdown == null) || parts.Shutdown.IsEmpty)
                    {
                        tasks.Add(CreateGenericLicenseFailure());
                        if (openUndoContextHere && proj.DTE.UndoContext.IsOpen)
                        {
                            // in the event that neither successful operation or a notification of a partial success is appropriate, 
                            // the UndoContext needs to be aborted on failure
                            proj.DTE.UndoContext.SetAborted();
                        }
                    }
                }
                else
                {
                    // no licensing given, remove lines if necessary
                    if (parts.StartUp != null)
                        DeleteCode(parts.StartUp.Bracket);

                    // Shutdown code is deleted even when there is no startup part.
                    DeleteCode(parts.Shutdown);                   

                    // The variable is removed only when the entry point is a class or a struct.
                    // For any other element it remains.
                    if (parts.LicenseVariable != null)
                    {
                        if (parts.EntryPointClass is CodeClass)
                            (parts.EntryPointClass as CodeClass).RemoveMember(parts.LicenseVariable);
                        else if (parts.EntryPointClass is CodeStruct)
                            (parts.EntryPointClass as CodeStruct).RemoveMember(parts.LicenseVariable);
                    }

                    if (parts.LicenseInitializeClass != null)
                    {
                       // The initializer class's project item is removed along with the code that
                       // used it.
                       WarningUIHelper.DeleteProjectItem(parts.LicenseInitializeClass);
                    }
                }
            }
            catch
            {
                // Any exception during editing becomes a generic error entry, so the caller never
                // sees the exception.
                tasks.Add(CreateGenericLicenseFailure());
                if (openUndoContextHere && proj.DTE.UndoContext.IsOpen)
                {
                    // in the event that neither successful operation or a notification of a partial success is appropriate, 
                    // the UndoContext needs to be aborted on failure
                    proj.DTE.UndoContext.SetAborted();
                }
            }
            finally
            {
                // Only a context opened here is closed. One inherited from the caller is left
                // open.
                if (openUndoContextHere && proj.DTE.UndoContext.IsOpen)
                    proj.DTE.UndoContext.Close();
            }

            return tasks;
        }

        /// <summary>
        /// This error carries no document or line, so it cannot navigate to code.
        /// </summary>
        private ErrorTask CreateGenericLicenseFailure()
        {
            ErrorTask t = new ErrorTask();
            t.ErrorCategory = TaskErrorCategory.Error;
            t.Text = ArcGISIntegration.GetResourceString("LicenseInitializerWarning");
            t.Priority = TaskPriority.High;

            return t;
        }

        /// <summary>
        /// Finds existing license code in the project, or picks an entry point for new code.
        /// skipLookup goes straight to choosing the entry point. StartUp and EntryPointClass stay
        /// null when no entry point can be chosen.
        /// </summary>
        public LicenseCodeParts StartupCodeLookup(Project proj, bool skipLookup)
        {
            EntryExitCodePointHelper entryPointFinder = new EntryExitCodePointHelper(proj);
            LicenseCodeParts codeParts = new LicenseCodeParts();

            bool foundLicenseFunctions = false;

            // collect all classes
            List<ProjectItem> codeProjectItems = IDEWorker.GetCodeProjectItems(proj);
            List<CodeElement> eligibleStartTypes = entryPointFinder.EligibleStartTypes;

            if (!skipLookup)
            {
                LicenseSymbolLookup lookup = new LicenseSymbolLookup();
                List<CodeClass> licenseInitClasses = lookup.LicenseInitializers(codeProjectItems);
                if (licenseInitClasses.Count > 0) // the project has at least one license initializer
                {
                    // cycle classes to find a start up startpoint
                    List<CodeVariable> variables = new List<CodeVariable>();
                    foreach (CodeClass licenseClass in licenseInitClasses)
                    {
                        foreach (CodeElement diagnosticElement in eligibleStartTypes)
                        {
                            // Collects every variable of an initializer class type declared in any
                            // eligible start type.
                            variables.AddRange(MatchLicenseVariable(licenseClass.FullName, diagnosticElement));
                        }
                    }

                    // Standard patterns are tried before add-in patterns, and the first variable
                    // that parses wins. EraseCodeFirst is false, so the found code is replaced in
                    // place.
                    PackageSymbols pkg = new PackageSymbols();
                    //foreach variable that is a license object.
                    foreach (CodeVariable var in variables)
                    {
                        StartupCodePart lookupParts = pkg.ParseRequestCodes(null, var);

                        if (lookupParts != null)
                        {
                            codeParts.StartUp = lookupParts;
                            codeParts.EntryPointClass = (var.Parent) as CodeElement;
                            codeParts.LicenseVariable = var;
                            codeParts.LicenseInitializeClass = var.Type.CodeType.ProjectItem;

                            // determine the shutdown code from the startup function
                            CodeFunction startupFunc = var.ProjectItem.FileCodeModel.CodeElementFromPoint(lookupParts.Bracket.StartPoint, vsCMElement.vsCMElementFunction) as CodeFunction;
                            codeParts.Shutdown = pkg.ShutdownCodeBracket(startupFunc, var);
                            codeParts.EraseCodeFirst = false;
                            foundLicenseFunctions = true;
                            break;
                        }
                    }

                    if (!foundLicenseFunctions)
                    {
                        // otherwise try the add-in code patterns
                        AddinSymbols addinPkg = new AddinSymbols();
                        foreach (CodeVariable var in variables)
                        {
                            StartupCodePart lookupParts = addinPkg.ParseRequestCodes(null, var);
                            if (lookupParts != null)
                            {
                                codeParts.StartUp = lookupParts;
                                codeParts.EntryPointClass = (var.Parent) as CodeElement;
                                codeParts.LicenseVariable = var;
                                codeParts.LicenseInitializeClass = var.Type.CodeType.ProjectItem;

                                // determine the shutdown code from the startup function
                                CodeFunction startupFunc = var.ProjectItem.FileCodeModel.CodeElementFromPoint(lookupParts.Bracket.StartPoint, vsCMElement.vsCMElementFunction) as CodeFunction;
                                // A shutdown bracket is accepted only when its start lies outside
                                // the startup bracket. Otherwise Shutdown stays null and
                                // AddAOInitializeCode builds a new one.
                                CodeBracket addInShutdown = addinPkg.ShutdownCodeBracket(startupFunc, var);
                                if (addInShutdown != null)
                                {
                                    // need to check if the license were in a shutdown for standard addin templates (same shutdown function found in both).
                                    if (addInShutdown.StartPoint.LessThan(lookupParts.Bracket.StartPoint) ||
                                        addInShutdown.StartPoint.GreaterThan(lookupParts.Bracket.EndPoint))
                                    {
                                        // if true only then can the startup and shutdown codes can be compared
                                        codeParts.Shutdown = addInShutdown;

                                    }
                                }
                                codeParts.EraseCodeFirst = true; // no need to double update license initialization code
                                foundLicenseFunctions = true;
                                break;
                            }
                        }
                    }
                }
            }

            // if no code parts were established at this point then the project may not have been customized and ...
            if (!foundLicenseFunctions)
            {
                // ... There should only be one matching entry type for each of the possible applications, but VB projects may have several
                switch (eligibleStartTypes.Count)
                {
                    // With no eligible type, both EntryPointClass and StartUp stay null.
                    case 0:
                        // no eligible entry type found
                        break;
                    case 1:
                        // always returns the only element found
                        codeParts.EntryPointClass = (eligibleStartTypes[0]);
                        codeParts.StartUp = new StartupCodePart();
                        break;
                    // With several eligible types, only a VB project picks one, the My application
                    // class. For other project kinds StartUp stays null.
                    default:
                        // check app type
                        if (proj.Kind == VSLangProj.PrjKind.prjKindVBProject)
                        {
                            // locate the appropriate _Startup class
                            foreach (CodeElement diagnosticElement in eligibleStartTypes)
                            {
                                if (EntryExitCodePointHelper.IsVBMyApplicationClass(diagnosticElement as CodeClass))
                                {
                                    codeParts.EntryPointClass = (diagnosticElement);
                                    codeParts.StartUp = new StartupCodePart();
                                    break;
                                }
                            }
                        }
                        break;
                }
            }
 
            return codeParts;
        }

        /// <summary>
        /// Returns the variables declared in the element whose full type name equals typeName
        /// exactly. Null elements are skipped.
        /// </summary>
        private List<CodeVariable> MatchLicenseVariable(string typeName, CodeElement diagnosticElement)
        {
            List<CodeElement> diagnosticVariables = EntryExitCodePointHelper.ElementsOfType(diagnosticElement, vsCMElement.vsCMElementVariable);
            List<CodeVariable> licenseVariables = new List<CodeVariable>();
            foreach (CodeElement variableElement in diagnosticVariables)
            {
                if (variableElement != null)
                {
                    CodeVariable2 variable = variableElement as CodeVariable2;
                    if (variable.Type.AsFullName == typeName)
                        licenseVariables.Add(variableElement as CodeVariable);
                }
            }
            return licenseVariables;
        }
    }
}
