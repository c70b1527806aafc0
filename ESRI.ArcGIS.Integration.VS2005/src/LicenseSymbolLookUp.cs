/*
 * Generates and locates the code that ties a Visual Studio project to an ESRI license initializer
 * class, working through the EnvDTE code model. LicenseInitializers walks project items and
 * namespaces for classes that qualify by name and by their four required methods.
 * AddLicenseInitializeClass reuses such a class or adds one from an SDK template file, and sets
 * its namespace. CreateInitializeVariable adds a field of that type to the class or struct that
 * holds the startup method. ConstructStartupCode and ConstructShutdownCode build the VB or C#
 * statements that call the field, headed by a fixed comment that PushThroughComments can later
 * find again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using VSLangProj;

namespace ESRI.ArcGIS.Integration.VS2005
{
    internal class LicenseSymbolLookup
    {
        /// <summary>
        /// The class name and these four method names are what IsLicenseInitializerClass requires;
        /// VariableName is the base name of the field that CreateInitializeVariable adds.
        /// </summary>
        protected const string LicenseClassName = "LicenseInitializer";
        protected const string FuncCheckout = "CheckOutLicenses";
        protected const string FuncInitApp = "InitializeApplication";
        protected const string FuncShutdown = "ShutdownApplication";
        protected const string FuncLicMsg = "LicenseMessage";
        protected const string VariableName = "m_AOLicenseInitializer";

        protected const string CommentHeading = "ESRI License Initializer generated code.";
        /// <summary>
        /// Pattern form of the heading, with the words joined by ':Zs*' and ':Zs+' tokens and the
        /// final period escaped.
        /// </summary>
        protected const string RexCommentHeading = ":Zs*" + "ESRI" + ":Zs+" + "License" + ":Zs+" + "Initializer" + ":Zs+" + "generated" + ":Zs+" + "code" + @"\.";
        protected const string CommentShutdownWarning = "Do not make any call to ArcObjects after ShutDownApplication()";
        protected const string RexCommentShutdownWarning = ":Zs*" + "Do" + ":Zs+" + "not" + ":Zs+" + "make" + ":Zs+" + "any" + ":Zs+" + "call" + ":Zs+" + "to" + ":Zs+" + "ArcObjects" + ":Zs+" + "after" + ":Zs+" + "ShutDownApplication" + @"\(\)";
        /// <summary>
        /// The comment marker is joined to the text with no space, and PushThroughComments compares
        /// against exactly these strings.
        /// </summary>
        protected const string VBGeneralComments = "'" + CommentHeading;
        protected const string CSGeneralComments = "//" + CommentHeading;
        protected const string VBShutdownComments = "'" + CommentShutdownWarning;
        protected const string CSShutdownComments = "//" + CommentShutdownWarning;
        /// <summary>
        /// Prefixed to each product or extension name so that a bare name becomes a qualified enum
        /// member.
        /// </summary>
        protected const string CodeProductEnum = "esriLicenseProductCode.";
        protected const string CodeExtensionEnum = "esriLicenseExtensionCode.";
        protected const string VBLanguage = CodeModelLanguageConstants.vsCMLanguageVB;
                
        /// <summary>
        /// Base name of both the SDK template file and the project item created from it.
        /// </summary>
        private const string LicenseFileName = LicenseClassName;
        private const string MessageLicenseShutdown = "This application could not initialize with the correct ArcGIS license and will shutdown.";

#region VB Code Constants
        private const string VBShutdownMsgBox = 
            "MsgBox({1}.{" + LicenseSymbolLookup.FuncLicMsg + "}() + vbNewLine + vbNewLine _{0}" +
            "+ \"" + MessageLicenseShutdown + "\")";

        /// <summary>
        /// In the shutdown bodies {0} is the line break and {1} is the variable name; the VB "_"
        /// ends a line with a continuation so the message expression spans two lines.
        /// </summary>
        protected const string VBShutdownCodeConsoleMain =
            "Console.WriteLine({1}." + LicenseSymbolLookup.FuncLicMsg + "()){0}" +
            "Console.WriteLine(\"" + MessageLicenseShutdown + "\"){0}" +
            "{1}." + LicenseSymbolLookup.FuncShutdown + "(){0}" +
            "Return";

        protected const string VBShutdownCodeMainSub =
            "MsgBox({1}." + LicenseSymbolLookup.FuncLicMsg + "() + vbNewLine + vbNewLine _{0}" +
            "+ \"" + MessageLicenseShutdown + "\"){0}" +
            "{1}." + LicenseSymbolLookup.FuncShutdown + "(){0}" +
            "Return";

        protected const string VBShutdownCodeWindowsForm =
            "MsgBox({1}." + LicenseSymbolLookup.FuncLicMsg + "() + vbNewLine + vbNewLine _{0}" +
            "+ \"" + MessageLicenseShutdown + "\"){0}" +
            "{1}." + LicenseSymbolLookup.FuncShutdown + "(){0}" +
            "Me.Close()";

        /// <summary>
        /// Here {2} is the name of the StartupEventArgs parameter, and setting its Cancel property
        /// stops the VB application from starting.
        /// </summary>
        protected const string VBShutdownCodeWindows =
            "MsgBox({1}." + LicenseSymbolLookup.FuncLicMsg + "() + vbNewLine + vbNewLine _{0}" +
            "+ \"" + MessageLicenseShutdown + "\"){0}" +
            "{1}." + LicenseSymbolLookup.FuncShutdown + "(){0}" +
            "{2}.Cancel = True{0}" +
            "Return";

        protected const string CSShutdownCodeConsole =
            "System.Console.WriteLine({1}." + LicenseSymbolLookup.FuncLicMsg + "());{0}" +
            "System.Console.WriteLine(\"" + MessageLicenseShutdown + "\");{0}" +
            "{1}." + LicenseSymbolLookup.FuncShutdown + "();{0}" +
            "return;";

        protected const string CSShutdownCodeWindows =
            "System.Windows.Forms.MessageBox.Show({1}." + LicenseSymbolLookup.FuncLicMsg + "() + {0}" +
            "\"\\n\\n" + MessageLicenseShutdown + "\"" + ", {0}" +
            "\"ArcGIS License Failture\");{0}" +
            "{1}." + LicenseSymbolLookup.FuncShutdown + "();{0}" +
            "Application.Exit();{0}" +
            "return;";

        /// <summary>
        /// {2} and {3} take the comma-separated product and extension lists; the doubled braces
        /// come out as single literal braces, so the lists become array initializers.
        /// </summary>
        protected const string VBInitializeCode =
            "{1}." + LicenseSymbolLookup.FuncInitApp + "(New esriLicenseProductCode(){{{2}}}, _{0}" +
            "New esriLicenseExtensionCode() {{{3}}})";

        /// <summary>
        /// Has no statement terminator; ConstructStartupCode appends the semicolon for the plain
        /// call.
        /// </summary>
        protected const string CSInitializeCode =
            "{1}." + LicenseSymbolLookup.FuncInitApp + "(new esriLicenseProductCode[]{{{2}}},{0}" +
            "new esriLicenseExtensionCode[] {{{3}}})";

        /// <summary>
        /// {4} takes a formatted shutdown body, which then runs only when the initialize call
        /// returns false.
        /// </summary>
        protected const string VBForceShutdownCode =
            "If (Not {1}." + LicenseSymbolLookup.FuncInitApp + "(New esriLicenseProductCode(){{{2}}}, _{0}" +
            "New esriLicenseExtensionCode() {{{3}}})) Then{0}{4}{0}End If";

        /// <summary>
        /// "{{{0}{4}{0}}}" comes out as an opening brace, a line break, the body, a line break and
        /// a closing brace.
        /// </summary>
        protected const string CSForceShutdownCode =
            "if (!{1}." + LicenseSymbolLookup.FuncInitApp + "(new esriLicenseProductCode[]{{{2}}},{0}" +
            "new esriLicenseExtensionCode[] {{{3}}})) {{{0}{4}{0}}}";
#endregion

        /// <summary>
        /// Collects qualifying classes from the top-level code elements of each given item, in item
        /// order.
        /// </summary>
        public List<CodeClass> LicenseInitializers(List<ProjectItem> pitms)
        {
            List<CodeClass> classes = new List<CodeClass>();
            foreach (ProjectItem itm in pitms)
            {
                List<CodeClass> clss = GetLicenseInitializerClass(itm.FileCodeModel.CodeElements);
                classes.AddRange(clss);
            }
            return classes;
        }

        /// <summary>
        /// Recurses only into namespaces, so classes nested inside other classes or types are not
        /// examined.
        /// </summary>
        private List<CodeClass> GetLicenseInitializerClass(CodeElements codeElems)
        {
            List<CodeClass> classes = new List<CodeClass>();
            foreach (CodeElement elem in codeElems)
            {
                switch (elem.Kind)
                {
                    case vsCMElement.vsCMElementClass:
                        if (IsLicenseInitializerClass(elem as CodeClass))
                        {
                            classes.Add(elem as CodeClass);
                        }
                        break;
                    case vsCMElement.vsCMElementNamespace:
                        CodeNamespace nmspc = elem as CodeNamespace;
                        classes.AddRange(GetLicenseInitializerClass(nmspc.Members));
                        break;
                    default:
                        break;
                }
            }
            return classes;
        }

        /// <summary>
        /// Needs an exact name match and at least one function with each of the four names. Other
        /// members are ignored, and it returns true as soon as the fourth name is seen.
        /// </summary>
        public virtual bool IsLicenseInitializerClass(CodeClass inClass)
        {
            if (inClass == null)
                return false;

            if (inClass.Name == LicenseClassName)
            {
                bool hasCheckout = false;
                bool hasInitApp = false;
                bool hasShutdown = false;
                bool hasLicMsg = false;
                foreach (CodeElement memberElem in inClass.Members)
                {
                    if (memberElem.Kind == vsCMElement.vsCMElementFunction)
                    {
                        switch (memberElem.Name)
                        {
                            case FuncCheckout:
                                hasCheckout = true;
                                break;
                            case FuncInitApp:
                                hasInitApp = true;
                                break;
                            case FuncShutdown:
                                hasShutdown = true;
                                break;
                            case FuncLicMsg:
                                hasLicMsg = true;
                                break;
                            default:
                                break;
                        }
                        if (hasCheckout && hasInitApp && hasShutdown && hasLicMsg)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The span of the shutdown call that belongs to the startup function; this base knows no
        /// code pattern and finds none.
        /// </summary>
        public virtual CodeBracket ShutdownCodeBracket(CodeFunction startupFunction, CodeVariable variable)
        {
            return null;
        }

        /// <summary>
        /// The startup call of the variable with its product and extension codes; this base knows
        /// no code pattern and finds none.
        /// </summary>
        public virtual StartupCodePart ParseRequestCodes(CodeElement parseElement, CodeVariable variable)
        {
            return null;
        }

        /// <summary>
        /// Returns an empty string when no case applies. Examples are a shutdown request for a C#
        /// project whose output is neither Exe nor WinExe, or a VB function that is not a form
        /// load, an application startup handler or a Main.
        /// </summary>
        public string ConstructStartupCode(CodeFunction startupFunction, CodeVariable aoInitVariable, string[] prods, string[] exts, bool shutdown)
        {
            bool isVB = startupFunction.Language == CodeModelLanguageConstants.vsCMLanguageVB;
            string retString = string.Empty;

            string initializeComment = (isVB) ? VBGeneralComments : CSGeneralComments;
            initializeComment += Environment.NewLine;

            // Example: prods {"A","B"} gives "esriLicenseProductCode.A, esriLicenseProductCode.B";
            // a null or empty array leaves "", which produces empty array initializers.
            string prodCode = "";
            if (prods != null && prods.Length > 0)
                prodCode = CodeProductEnum + string.Join(", " + CodeProductEnum, prods);
            string extCode = "";
            if (exts != null && exts.Length > 0)
                extCode = CodeExtensionEnum + string.Join(", " + CodeExtensionEnum, exts);

            string varName = aoInitVariable.Name;

            if (shutdown)
            {
                // The project output type decides between console output and message-box code.
                prjOutputType startuptype = DTEProperties.ProjectOutputType(startupFunction.ProjectItem.ContainingProject);

                if (isVB)
                {
                    if (EntryExitCodePointHelper.IsFormOnLoad(startupFunction))
                    {
                        retString = initializeComment + string.Format(VBForceShutdownCode, Environment.NewLine, varName, prodCode, extCode, string.Format(VBShutdownCodeWindowsForm, Environment.NewLine, varName));
                    }
                    else if (EntryExitCodePointHelper.IsVBAppOnStartup(startupFunction))
                    {
                        // Only a parameter of the VB StartupEventArgs type can carry the Cancel
                        // flag; if none is found the result stays empty.
                        foreach (CodeParameter param in startupFunction.Parameters)
                        {
                            if (param.Type.AsFullName == "Microsoft.VisualBasic.ApplicationServices.StartupEventArgs")
                            {
                                retString = initializeComment + string.Format(VBForceShutdownCode, Environment.NewLine, varName, prodCode, extCode, string.Format(VBShutdownCodeWindows, Environment.NewLine, varName, param.Name));
                                break;
                            }
                        }
                    }
                    else if (EntryExitCodePointHelper.MatchMainSignature(startupFunction))
                    {
                        if (startuptype == prjOutputType.prjOutputTypeWinExe)
                        {
                            retString = initializeComment + string.Format(VBForceShutdownCode, Environment.NewLine, varName, prodCode, extCode, string.Format(VBShutdownCodeMainSub, Environment.NewLine, varName));
                        }
                        else if (startuptype == prjOutputType.prjOutputTypeExe)
                        {
                            retString = initializeComment + string.Format(VBForceShutdownCode, Environment.NewLine, varName, prodCode, extCode, string.Format(VBShutdownCodeConsoleMain, Environment.NewLine, varName));
                        }
                    }
                }
                else
                {
                    if (startuptype == prjOutputType.prjOutputTypeWinExe)
                    {
                        retString = initializeComment + string.Format(CSForceShutdownCode, Environment.NewLine, varName, prodCode, extCode, string.Format(CSShutdownCodeWindows, Environment.NewLine, varName));
                    }
                    else if (startuptype == prjOutputType.prjOutputTypeExe)
                    {
                        retString = initializeComment + string.Format(CSForceShutdownCode, Environment.NewLine, varName, prodCode, extCode, string.Format(CSShutdownCodeConsole, Environment.NewLine, varName));
                    }
                }
            }
            else
            {
                if (isVB)
                {
                    // Without shutdown handling the call's return value is not checked.
                    retString = initializeComment + string.Format(VBInitializeCode, Environment.NewLine, varName, prodCode, extCode);
                }
                else
                {
                    // Example for C# with variable m_AOLicenseInitializer and prods {"A"}: the
                    // heading comment, then "m_AOLicenseInitializer.InitializeApplication(new
                    // esriLicenseProductCode[]{esriLicenseProductCode.A}," and on the next line
                    // "new esriLicenseExtensionCode[] {});".
                    retString = initializeComment + string.Format((CSInitializeCode + ";"), Environment.NewLine, varName, prodCode, extCode);
                }
            }
            return retString;
        }

        /// <summary>
        /// Builds the heading comment, the shutdown warning comment and the call on three lines;
        /// the call has no semicolon in VB. Any language other than VB or C# gives an empty string.
        /// </summary>
        public string ConstructShutdownCode(CodeFunction shutdownFunction, CodeVariable aoInitVariable)
        {
            string retString = string.Empty;

            if (shutdownFunction.Language == CodeModelLanguageConstants.vsCMLanguageVB)
            {
                retString = VBGeneralComments + Environment.NewLine + VBShutdownComments + Environment.NewLine + aoInitVariable.Name + "." + FuncShutdown + "()";
            }
            else if (shutdownFunction.Language == CodeModelLanguageConstants.vsCMLanguageCSharp)
            {
                retString = CSGeneralComments + Environment.NewLine + CSShutdownComments + Environment.NewLine + aoInitVariable.Name + "." + FuncShutdown + "();";
            }
            return retString;
        }

        /// <summary>
        /// Adds a private field to the type that contains the startup function. A null or empty
        /// typeName falls back to the license class name. Returns null when that parent is neither
        /// a class nor a struct.
        /// </summary>
        public CodeVariable CreateInitializeVariable(CodeFunction startupFunction, string typeName)
        {
            CodeVariable ret = null;

            if (string.IsNullOrEmpty(typeName))
                typeName = LicenseClassName;

            if (!string.IsNullOrEmpty(typeName))
            {
                string varName = VariableName;

                List<CodeElement> classVars = EntryExitCodePointHelper.ElementsOfType(startupFunction.Parent as CodeElement, vsCMElement.vsCMElementVariable);
                // Name search restarts from the first field after each clash. Example: with
                // m_AOLicenseInitializer and m_aolicenseinitializer1 present, it tries the base
                // name, then suffix 1, then settles on m_AOLicenseInitializer2. The comparison
                // ignores case.
                int suffix = 0;
                bool conflictChk;
                do
                {
                    conflictChk = true;
                    foreach (CodeElement iterVar in classVars)
                    {
                        CodeVariable iVar = (CodeVariable)iterVar;
                        if (varName.Equals(iVar.Name, StringComparison.CurrentCultureIgnoreCase))
                        {
                            suffix++;
                            varName = VariableName + suffix.ToString();
                            conflictChk = false;
                            break;
                        }
                    }
                } while (!conflictChk);

                // CodeClass2 and CodeStruct2 each have their own AddVariable, so the parent's
                // concrete type decides which one is called.
                if (startupFunction.Parent is CodeClass2)
                {
                    CodeClass2 cd = (CodeClass2)startupFunction.Parent;
                    ret = cd.AddVariable(varName, typeName, null, vsCMAccess.vsCMAccessPrivate, null);
                }
                else if (startupFunction.Parent is CodeStruct2)
                {
                    CodeStruct2 cs = (CodeStruct2)startupFunction.Parent;
                    ret = cs.AddVariable(varName, typeName, null, vsCMAccess.vsCMAccessPrivate, null);
                }
            }
            // A new field immediately gets an initializer and the same static or Shared setting as
            // the startup method.
            if (ret != null)
            {
                UpdateLicenseVariable(ret, startupFunction);
            }
            return ret;
        }

        /// <summary>
        /// Gives the field a constructor-call initializer when it has none, and makes it static or
        /// Shared exactly when startupFunc is.
        /// </summary>
        public void UpdateLicenseVariable(CodeVariable variable, CodeFunction startupFunc)
        {
            if (variable.InitExpression == null)
            {
                if (variable.Language == CodeModelLanguageConstants.vsCMLanguageVB)
                {
                    // A VB "As New" declaration already constructs the object, so no initializer
                    // is added in that case.
                    string variabledef = variable.StartPoint.CreateEditPoint().GetText(variable.EndPoint);
                    if (!variabledef.Contains(" As New "))
                        variable.InitExpression = "New " + variable.Type.AsFullName + "()";
                }
                else
                {
                    variable.InitExpression = "new " + variable.Type.AsFullName + "()";
                }
            }
            // A static or Shared startup method can only reach a static field without an instance,
            // so the field follows the method.
            if ((startupFunc != null) && (variable.IsShared != startupFunc.IsShared))
            {
                variable.IsShared = startupFunc.IsShared;
            }
        }

        /// <summary>
        /// Looks for the class first through the variable's type and then through the project. When
        /// several qualify, the user picks one, and cancelling returns null with nothing changed.
        /// </summary>
        public ProjectItem AddLicenseInitializeClass(Project proj, CodeVariable licenseVariable)
        {
            CodeClass license = null;            
            if (licenseVariable != null)
            {
                try
                {
                    // Reading the type's location can throw, for example when the type has no
                    // source in the solution, so failures fall through to the project search.
                    TextPoint txtPoint = licenseVariable.Type.CodeType.StartPoint;
                    license = txtPoint.get_CodeElement(vsCMElement.vsCMElementClass) as CodeClass;
                }
                catch { }
            }

            if (license == null)
            {
                List<CodeClass> classes = LicenseInitializers(IDEWorker.GetCodeProjectItems(proj));
                if (classes != null && classes.Count > 0)
                {
                    license = classes[0];
                    if (classes.Count > 1)
                    {
                        ReplaceLicenseClassSelector selClass = new ReplaceLicenseClassSelector();
                        if (selClass.SelectLicenseClass(classes, out license) != DialogResult.OK)
                        {
                            return null;
                        }
                    }
                }
            }

            ProjectItem licInitItem = null;
            if (license != null)
            {
                licInitItem = license.ProjectItem;
            }
            return AddLicenseClass(proj, licInitItem, licenseVariable);
        }

        /// <summary>
        /// Fills an existing item or a new one from the template, then sets its namespace. Returns
        /// null before any change when the template file is missing.
        /// </summary>
        private ProjectItem AddLicenseClass(Project prj, ProjectItem licInitItem, CodeVariable licenseVariable)
        {
            string namespaceString = string.Empty;
            if (licenseVariable != null)
            {
                try
                {
                    // The variable's namespace is used only for a type declared in the project
                    // itself; otherwise the project's default namespace is used.
                    if (licenseVariable.Type.CodeType.InfoLocation == vsCMInfoLocation.vsCMInfoLocationProject)
                        namespaceString = licenseVariable.Type.CodeType.Namespace.FullName;
                }
                catch
                {
                }
            }
            if (string.IsNullOrEmpty(namespaceString))
            {
                namespaceString = DTEProperties.GetDefaultNamespace(prj);
            }

            string fileName = PackageUtility.SDKPackageXMLDir;
            // The template's extension follows the project kind, so VB and C# projects each
            // receive a template in their own language.
            string ext = PackageUtility.CodeFileExtension(prj.Kind);
            fileName = Path.Combine(fileName, LicenseFileName + ext);
            if (!File.Exists(fileName))
            {
                return null;
            }

            System.Collections.Specialized.StringCollection refs = new System.Collections.Specialized.StringCollection();
            refs.Add("ESRI.ArcGIS.System");
            // The generated class needs the ESRI.ArcGIS.System assembly, so the reference is added
            // before the code goes in.
            IDEWorker.AddReferences(prj, refs, true);

            if (licInitItem != null)
            {
                // An existing license item has all of its text replaced by the template contents.
                TextDocument dataDoc = IDEWorker.ActivateCodeDocument(licInitItem, false);
                dataDoc.Selection.SelectAll();
                dataDoc.Selection.Delete(1);
                dataDoc.StartPoint.CreateEditPoint().InsertFromFile(fileName);
            }
            else
            {
                string prjDir = Path.GetDirectoryName(prj.FullName);
                int suffix = 0;
                string itmName = LicenseFileName + ext;
                // Example: if LicenseInitializer.cs exists, then LicenseInitializer1.cs is tried
                // next, and so on until a free name is found in the project folder.
                while (File.Exists(Path.Combine(prjDir, itmName)))
                {
                    suffix++;
                    itmName = string.Format("{0}{1}{2}", LicenseFileName, suffix, ext);
                }
                licInitItem = prj.ProjectItems.AddFromTemplate(fileName, itmName);
                // C# and VB projects return null from the add call: the item is looked up by its file name.
                if (licInitItem == null)
                    licInitItem = prj.ProjectItems.Item(itmName);
                // The user is told whenever the file had to take a numbered name.
                if (itmName != LicenseFileName + ext)
                {
                    string outMsg = ArcGISIntegration.GetResourceString("LicenseInitializerRename");
                    MessageBox.Show(string.Format(outMsg, LicenseFileName + ext, itmName, Environment.NewLine), "ArcGIS License Initializer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            
            if (licInitItem != null)
            {
                // Only the first namespace in the file is considered; the span the code model
                // reports as its header is overwritten with the target namespace.
                foreach (CodeElement itemElem in licInitItem.FileCodeModel.CodeElements)
                {
                    if (itemElem.Kind == vsCMElement.vsCMElementNamespace)
                    {
                        CodeNamespace clsNmspc = itemElem as CodeNamespace;
                        if (clsNmspc.FullName != namespaceString)
                        {
                            EditPoint nmStartPoint = clsNmspc.GetStartPoint(vsCMPart.vsCMPartHeader).CreateEditPoint();
                            nmStartPoint.ReplaceText(clsNmspc.GetEndPoint(vsCMPart.vsCMPartHeader), namespaceString, 0);
                        }
                        break;
                    }
                }
                // Formatting runs after the template insert and the namespace rewrite.
                IDEWorker.SmartFormatCode(licInitItem);
            }
            return licInitItem;
        }

        /// <summary>
        /// Starting at codePoint and moving left, finds where the generated comment block directly
        /// above it begins and returns that point. Returns a copy of codePoint when no complete
        /// block is there.
        /// </summary>
        protected EditPoint PushThroughComments(CodeFunction codeFunction, EditPoint codePoint, bool isShutdownLicense)
        {
            bool vbCH = codeFunction.Language == CodeModelLanguageConstants.vsCMLanguageVB;
            string commentsToFind = (vbCH) ? LicenseSymbolLookup.VBGeneralComments : LicenseSymbolLookup.CSGeneralComments;
            if (isShutdownLicense)
            {
                // The two shutdown comment lines are compared as one string joined by a single
                // space, which is what the line break between them becomes after whitespace is
                // collapsed.
                commentsToFind += " " + ((vbCH) ? LicenseSymbolLookup.VBShutdownComments : LicenseSymbolLookup.CSShutdownComments);
            }

            EditPoint2 cPoint = (EditPoint2)codePoint.CreateEditPoint();
            // Moves one word left at a time while it stays past the start of the function body.
            while (cPoint.GreaterThan(codeFunction.GetStartPoint(vsCMPart.vsCMPartBody)))
            {
                cPoint.WordLeft(1);
                string gatheredText = cPoint.GetText(codePoint).Trim();
                if (!string.IsNullOrEmpty(gatheredText))
                {
                    gatheredText = RemoveInsignificantWhitespace(gatheredText);
                    // While the gathered text is still a tail of the expected block, the scan
                    // continues; a full match stops it with cPoint at the start of the block.
                    if (commentsToFind.EndsWith(gatheredText))
                    {
                        if (commentsToFind == gatheredText)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Text that cannot be part of the block means none precedes codePoint, so
                        // the result falls back to codePoint.
                        cPoint = (EditPoint2)codePoint.CreateEditPoint();
                        break;
                    }
                }
            }
            // A partial tail that runs up to the body start is no generated block either.
            if (RemoveInsignificantWhitespace(cPoint.GetText(codePoint).Trim()) != commentsToFind)
                cPoint = (EditPoint2)codePoint.CreateEditPoint();
            return cPoint;
        }

        /// <summary>
        /// Turns line breaks and tabs into spaces and repeatedly halves double spaces. Example:
        /// "a\r\n  b" becomes "a    b", then "a b".
        /// </summary>
        private string RemoveInsignificantWhitespace(string inString)
        {
            string[] whitespaces = new string[] { "\n", "\t", "\r", "  " };
            string retString = inString;
            foreach (string whitespace in whitespaces)
            {
                while (retString.Contains(whitespace))
                {
                    retString = retString.Replace(whitespace, " ");
                }
            }
            return retString;
        }
    }
}
