/*
 * Checks how license initialization and shutdown code is generated, recognised and inserted into a
 * project, using Moq mocks of the EnvDTE code model. The helpers build mock classes, functions,
 * parameters and the m_AOLicenseInitializer field. A function's name and header end points are
 * offsets into a FakeText, so the code under test reads and edits that text as it would an editor
 * buffer. The generation tests compare the C# and VB output for console, Windows, VB Main, VB
 * application-startup and form-load entry points. The lookup tests write generated code into a
 * function and parse it back. The last tests run the whole insertion, including the initializer
 * file, the reference and the field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.Integration.VS2005;
using EnvDTE;
using EnvDTE80;
using Moq;
using VSLangProj;
using Xunit;

namespace Tests
{
    /// <summary>The license initialization code the "Add license initialization" command writes and finds.</summary>
    public class LicenseCodeTests : IClassFixture<NoShell>
    {
        /// <summary>
        /// These are the code model's language identifiers, which decide whether C# or VB syntax is
        /// produced.
        /// </summary>
        private const string VB = CodeModelLanguageConstants.vsCMLanguageVB, CSharp = CodeModelLanguageConstants.vsCMLanguageCSharp;
        private static readonly string NL = Environment.NewLine;
        /// <summary>
        /// Codes are given without their enum type name; the generated text prefixes each one with
        /// esriLicenseProductCode. or esriLicenseExtensionCode.
        /// </summary>
        private static readonly string[] Products = { "esriLicenseProductCodeEngine", "esriLicenseProductCodeArcView" };
        private static readonly string[] Extensions = { "esriLicenseExtensionCodeNetwork" };

        /// <summary>
        /// Gives a function a project item whose project reports the output type, stored as an int
        /// property. The output type decides between console and Windows failure handling.
        /// </summary>
        private static ProjectItem ItemOf(prjOutputType output)
        {
            Mock<ProjectItem> item = new Mock<ProjectItem>();
            item.SetupGet(i => i.ContainingProject).Returns(Dte.Project(Dte.CSharpKind,
                new Dictionary<string, object> { { "OutputType", (int)output } }, null).Object);
            return item.Object;
        }

        /// <summary>A class of the language; formOrApp: "form", "app" (VB application) or null.</summary>
        private static Mock<CodeClass2> Class(string language, string formOrApp, vsCMElement kind = vsCMElement.vsCMElementClass)
        {
            // One mock answers as CodeClass2, CodeClass and CodeElement, because the class is
            // reached through each of these interfaces and each interface needs its own setups.
            Mock<CodeClass2> cls = new Mock<CodeClass2>();
            Mock<CodeClass> asClass = cls.As<CodeClass>();
            Mock<CodeElement> asElement = cls.As<CodeElement>();
            foreach (string baseType in new[] { "System.Windows.Forms.Form", "Microsoft.VisualBasic.ApplicationServices.ApplicationBase" })
            {
                // Each base type is matched by a word in its name: "form" makes only the Form base
                // true, "app" only ApplicationBase, and null makes neither true because neither
                // name contains "none".
                bool derived = baseType.Contains(formOrApp == "form" ? "Form" : formOrApp == "app" ? "Application" : "none");
                cls.Setup(c => c.get_IsDerivedFrom(baseType)).Returns(derived);
                asClass.Setup(c => c.get_IsDerivedFrom(baseType)).Returns(derived);
            }
            cls.SetupGet(c => c.Language).Returns(language);
            asClass.SetupGet(c => c.Language).Returns(language);
            asElement.SetupGet(c => c.Language).Returns(language);
            // Kind lets a VB Module be told apart from an ordinary class.
            asClass.SetupGet(c => c.Kind).Returns(kind);
            return cls;
        }

        /// <summary>A function whose header is the first line of text.</summary>
        private static Mock<CodeFunction> Function(FakeText text, string language, string name, object parent, prjOutputType output, params CodeParameter[] parameters)
        {
            // The header is the first line of the text. The name's end point is the offset just
            // past the name; in "static void Main()" that is 16, and the header end is the line
            // length, 18.
            string header = text.ToString().Split('\n')[0];
            Mock<CodeFunction> func = new Mock<CodeFunction>();
            func.SetupGet(f => f.Language).Returns(language);
            func.SetupGet(f => f.Name).Returns(name);
            func.SetupGet(f => f.Parent).Returns(parent);
            // Every function is public and returns void, so only the name, parent, parameters and
            // output type vary between tests.
            func.SetupGet(f => f.Access).Returns(vsCMAccess.vsCMAccessPublic);
            func.SetupGet(f => f.ProjectItem).Returns(ItemOf(output));
            func.SetupGet(f => f.Parameters).Returns(Dte.Elements(parameters));
            Mock<CodeTypeRef> voidType = new Mock<CodeTypeRef>();
            voidType.SetupGet(t => t.TypeKind).Returns(vsCMTypeRef.vsCMTypeRefVoid);
            func.SetupGet(f => f.Type).Returns(voidType.Object);
            func.Setup(f => f.GetEndPoint(vsCMPart.vsCMPartName)).Returns(text.Point(header.IndexOf(name) + name.Length));
            func.Setup(f => f.GetEndPoint(vsCMPart.vsCMPartHeader)).Returns(text.Point(header.Length));
            return func;
        }

        private static CodeParameter Parameter(string name, string typeName)
        {
            Mock<CodeTypeRef> type = new Mock<CodeTypeRef>();
            type.SetupGet(t => t.AsFullName).Returns(typeName);
            Mock<CodeParameter> parameter = new Mock<CodeParameter>();
            parameter.SetupGet(p => p.Name).Returns(name);
            parameter.SetupGet(p => p.Type).Returns(type.Object);
            return parameter.Object;
        }

        private static CodeVariable Variable(object parent)
        {
            Mock<CodeVariable> variable = new Mock<CodeVariable>();
            // This is the field name the generated code refers to, so the generated text and the
            // lookup agree on it.
            variable.SetupGet(v => v.Name).Returns("m_AOLicenseInitializer");
            variable.SetupGet(v => v.Parent).Returns(parent);
            return variable.Object;
        }

        private static string Startup(CodeFunction func, bool shutdown)
        {
            // Generates startup code with the fixed product and extension codes. The field's
            // parent is the function's own class.
            return new LicenseSymbolLookup().ConstructStartupCode(func, Variable(func.Parent), Products, Extensions, shutdown);
        }

        [Fact]
        public void CSharpApplicationsShutDownInTheirOwnWay()
        {
            FakeText text = new FakeText("static void Main()\n{\n}");
            // The same Main is used with two output types. A console app writes the license
            // message to the console and shuts down; a Windows app shows a message box and calls
            // Application.Exit.
            string console = Startup(Function(text, CSharp, "Main", Class(CSharp, null).Object, prjOutputType.prjOutputTypeExe).Object, true);
            string windows = Startup(Function(text, CSharp, "Main", Class(CSharp, null).Object, prjOutputType.prjOutputTypeWinExe).Object, true);

            // With shutdown, the call is wrapped in an if that runs on failure. Lines are joined
            // with Environment.NewLine, so the expected text is built with NL.
            string call = "if (!m_AOLicenseInitializer.InitializeApplication(new esriLicenseProductCode[]{esriLicenseProductCode.esriLicenseProductCodeEngine, esriLicenseProductCode.esriLicenseProductCodeArcView}," + NL +
                "new esriLicenseExtensionCode[] {esriLicenseExtensionCode.esriLicenseExtensionCodeNetwork})) {" + NL;
            Assert.StartsWith("//ESRI License Initializer generated code." + NL + call, console);
            Assert.Contains("System.Console.WriteLine(m_AOLicenseInitializer.LicenseMessage());", console);
            Assert.EndsWith("m_AOLicenseInitializer.ShutdownApplication();" + NL + "return;" + NL + "}", console);
            Assert.StartsWith("//ESRI License Initializer generated code." + NL + call, windows);
            Assert.Contains("System.Windows.Forms.MessageBox.Show(m_AOLicenseInitializer.LicenseMessage()", windows);
            Assert.EndsWith("Application.Exit();" + NL + "return;" + NL + "}", windows);
        }

        [Fact]
        public void WithoutShutdownTheLicenseIsOnlyRequested()
        {
            FakeText text = new FakeText("static void Main()\n{\n}");

            // Without shutdown, the whole output is the marker comment plus a bare call, with no
            // if block and no failure handling.
            Assert.Equal("//ESRI License Initializer generated code." + NL +
                "m_AOLicenseInitializer.InitializeApplication(new esriLicenseProductCode[]{esriLicenseProductCode.esriLicenseProductCodeEngine, esriLicenseProductCode.esriLicenseProductCodeArcView}," + NL +
                "new esriLicenseExtensionCode[] {esriLicenseExtensionCode.esriLicenseExtensionCodeNetwork});",
                Startup(Function(text, CSharp, "Main", Class(CSharp, null).Object, prjOutputType.prjOutputTypeExe).Object, false));
        }

        [Fact]
        public void VisualBasicStartupKindsEachGetTheirShutdown()
        {
            FakeText main = new FakeText("Public Sub Main()\nEnd Sub");
            // A VB Module's Main in a Windows project gets VB syntax and, on failure, shuts down
            // and returns.
            string vbMain = Startup(Function(main, VB, "Main", Class(VB, null, vsCMElement.vsCMElementModule).Object, prjOutputType.prjOutputTypeWinExe).Object, true);
            Assert.StartsWith("'ESRI License Initializer generated code." + NL +
                "If (Not m_AOLicenseInitializer.InitializeApplication(New esriLicenseProductCode(){esriLicenseProductCode.esriLicenseProductCodeEngine, esriLicenseProductCode.esriLicenseProductCodeArcView}, _" + NL, vbMain);
            Assert.EndsWith("m_AOLicenseInitializer.ShutdownApplication()" + NL + "Return" + NL + "End If", vbMain);

            FakeText app = new FakeText("Private Sub MyApplication_Startup(ByVal sender As Object, ByVal e As Microsoft.VisualBasic.ApplicationServices.StartupEventArgs) Handles Me.Startup\nEnd Sub");
            // The VB application Startup handler additionally sets Cancel on its StartupEventArgs
            // parameter, e, so that the application stops starting.
            string vbApp = Startup(Function(app, VB, "MyApplication_Startup", Class(VB, "app").Object, prjOutputType.prjOutputTypeWinExe,
                Parameter("sender", "System.Object"), Parameter("e", "Microsoft.VisualBasic.ApplicationServices.StartupEventArgs")).Object, true);
            Assert.EndsWith("m_AOLicenseInitializer.ShutdownApplication()" + NL + "e.Cancel = True" + NL + "Return" + NL + "End If", vbApp);

            FakeText load = new FakeText("Private Sub Form1_Load(ByVal sender As System.Object, _\n    ByVal e As System.EventArgs) Handles MyBase.Load\nEnd Sub");
            Mock<CodeFunction> onLoad = Function(load, VB, "Form1_Load", Class(VB, "form").Object, prjOutputType.prjOutputTypeWinExe);
            // The Load handler's signature runs over two lines with a line continuation, so the
            // header end point is moved to just before End Sub. IsFormOnLoad then recognises the
            // handler, and its failure branch closes the form instead of returning.
            onLoad.Setup(f => f.GetEndPoint(vsCMPart.vsCMPartHeader)).Returns(load.Point(load.ToString().IndexOf("\nEnd Sub")));
            Assert.True(EntryExitCodePointHelper.IsFormOnLoad(onLoad.Object));
            Assert.EndsWith("m_AOLicenseInitializer.ShutdownApplication()" + NL + "Me.Close()" + NL + "End If", Startup(onLoad.Object, true));
        }

        [Fact]
        public void TheShutdownCallCarriesItsWarning()
        {
            FakeText text = new FakeText("Sub Dispose()\nEnd Sub");
            LicenseSymbolLookup lookup = new LicenseSymbolLookup();

            // Shutdown code is the marker comment, a warning line and the call, in the function's
            // language; the function's parent may be null here.
            Assert.Equal("'ESRI License Initializer generated code." + NL + "'Do not make any call to ArcObjects after ShutDownApplication()" + NL + "m_AOLicenseInitializer.ShutdownApplication()",
                lookup.ConstructShutdownCode(Function(text, VB, "Dispose", null, prjOutputType.prjOutputTypeWinExe).Object, Variable(null)));
            Assert.EndsWith(NL + "m_AOLicenseInitializer.ShutdownApplication();",
                lookup.ConstructShutdownCode(Function(text, CSharp, "Dispose", null, prjOutputType.prjOutputTypeWinExe).Object, Variable(null)));
        }

        /// <summary>
        /// Builds a class whose members are only named functions, which is enough to check how an
        /// initializer class is recognised.
        /// </summary>
        private static CodeClass ClassWithFunctions(string name, params string[] functions)
        {
            List<object> members = new List<object>();
            foreach (string function in functions)
            {
                Mock<CodeElement> member = new Mock<CodeElement>();
                member.SetupGet(m => m.Kind).Returns(vsCMElement.vsCMElementFunction);
                member.SetupGet(m => m.Name).Returns(function);
                members.Add(member.Object);
            }
            Mock<CodeClass> cls = new Mock<CodeClass>();
            cls.SetupGet(c => c.Name).Returns(name);
            cls.SetupGet(c => c.Members).Returns(Dte.Elements(members.ToArray()));
            return cls.Object;
        }

        [Fact]
        public void ALicenseInitializerHasAllFourFunctions()
        {
            LicenseSymbolLookup lookup = new LicenseSymbolLookup();
            // The class name and all four functions are both required: dropping CheckOutLicenses,
            // or renaming the class, makes the check fail.
            Assert.True(lookup.IsLicenseInitializerClass(ClassWithFunctions("LicenseInitializer", "InitializeApplication", "CheckOutLicenses", "LicenseMessage", "ShutdownApplication")));
            Assert.False(lookup.IsLicenseInitializerClass(ClassWithFunctions("LicenseInitializer", "InitializeApplication", "LicenseMessage", "ShutdownApplication")));
            Assert.False(lookup.IsLicenseInitializerClass(ClassWithFunctions("Licenses", "InitializeApplication", "CheckOutLicenses", "LicenseMessage", "ShutdownApplication")));
        }

        [Fact]
        public void ExistingLicenseCodeIsFoundWithItsCodes()
        {
            // Main is given a string[] parameter, the function Kind and IsShared, and the class
            // lists it among its members and parts, so the lookup can reach Main from the field's
            // parent class.
            FakeText text = new FakeText("static void Main(string[] args)\n{\n");
            Mock<CodeClass2> program = Class(CSharp, null);
            Mock<CodeParameter> args = new Mock<CodeParameter>();
            args.As<CodeElement>();
            Mock<CodeTypeRef> arrayType = new Mock<CodeTypeRef>(), stringType = new Mock<CodeTypeRef>();
            stringType.SetupGet(t => t.TypeKind).Returns(vsCMTypeRef.vsCMTypeRefString);
            arrayType.SetupGet(t => t.TypeKind).Returns(vsCMTypeRef.vsCMTypeRefArray);
            arrayType.SetupGet(t => t.ElementType).Returns(stringType.Object);
            args.SetupGet(p => p.Type).Returns(arrayType.Object);
            Mock<CodeFunction> main = Function(text, CSharp, "Main", program.Object, prjOutputType.prjOutputTypeExe, args.Object);
            main.SetupGet(f => f.IsShared).Returns(true);
            main.As<CodeElement>().SetupGet(e => e.Kind).Returns(vsCMElement.vsCMElementFunction);
            // The generated code itself is written into the body, so the lookup parses exactly
            // what generation produces. Newlines are turned into \n to match the rest of the text.
            string startup = Startup(main.Object, true).Replace(NL, "\n");
            text.Text.Append(startup + "\nRun();\n}\n");
            // The body runs from just after the opening brace line to the last brace, and EndPoint
            // one character past that brace covers the whole function.
            int bodyEnd = text.ToString().LastIndexOf('}');
            main.Setup(f => f.GetStartPoint(vsCMPart.vsCMPartBody)).Returns(text.Point(text.ToString().IndexOf("{\n") + 2));
            main.Setup(f => f.GetEndPoint(vsCMPart.vsCMPartBody)).Returns(text.Point(bodyEnd));
            main.SetupGet(f => f.EndPoint).Returns(text.Point(bodyEnd + 1));
            program.SetupGet(c => c.Parts).Returns(Dte.Elements(program.Object));
            program.As<CodeClass>().SetupGet(c => c.Members).Returns(Dte.Elements(main.Object));

            // The lookup returns the codes with their enum type names, whether a shutdown block is
            // present, and a bracket around the generated code.
            StartupCodePart found = new PackageSymbols().ParseRequestCodes(null, Variable(program.Object));

            Assert.Equal(new[] { "esriLicenseProductCode.esriLicenseProductCodeEngine", "esriLicenseProductCode.esriLicenseProductCodeArcView" }, found.ProductCodes);
            Assert.Equal(new[] { "esriLicenseExtensionCode.esriLicenseExtensionCodeNetwork" }, found.ExtensionCodes);
            Assert.True(found.ShutdownWhenFail);
            // The bracket spans exactly the generated code, from the marker comment to the if
            // block's closing brace, and leaves Run() outside it.
            Assert.Equal(startup, ((EditPoint)found.Bracket.StartPoint).GetText(found.Bracket.EndPoint));
        }

        [Fact]
        public void ExistingVisualBasicLicenseCodeIsFoundWithItsWholeIfBlock()
        {
            FakeText text = new FakeText("Public Sub Main()\n");
            Mock<CodeClass2> module = Class(VB, null, vsCMElement.vsCMElementModule);
            Mock<CodeFunction> main = Function(text, VB, "Main", module.Object, prjOutputType.prjOutputTypeWinExe);
            main.As<CodeElement>().SetupGet(e => e.Kind).Returns(vsCMElement.vsCMElementFunction);
            // The same round trip in VB: the code is generated for a Module's Main and then
            // written into its body.
            string startup = Startup(main.Object, true).Replace(NL, "\n");
            // The editor leaves blanks after the block's End If.
            text.Text.Append(startup + "  \nRun()\nEnd Sub\n");
            // The body starts on the line after the Sub header and ends at End Sub; the function's
            // end is the end of the text.
            main.Setup(f => f.GetStartPoint(vsCMPart.vsCMPartBody)).Returns(text.Point(text.ToString().IndexOf('\n') + 1));
            main.Setup(f => f.GetEndPoint(vsCMPart.vsCMPartBody)).Returns(text.Point(text.ToString().LastIndexOf("End Sub")));
            main.SetupGet(f => f.EndPoint).Returns(text.End);
            module.SetupGet(c => c.Parts).Returns(Dte.Elements(module.Object));
            module.As<CodeClass>().SetupGet(c => c.Members).Returns(Dte.Elements(main.Object));

            StartupCodePart found = new PackageSymbols().ParseRequestCodes(null, Variable(module.Object));

            Assert.True(found.ShutdownWhenFail);
            // The bracket covers the whole If block through End If, and TrimEnd allows it to stop
            // after the trailing blanks.
            Assert.Equal(startup, ((EditPoint)found.Bracket.StartPoint).GetText(found.Bracket.EndPoint).TrimEnd());
        }

        [Fact]
        public void AVisualBasicApplicationWithoutEventsGetsThemInAPartialMyApplicationClass()
        {
            // A VB application class with no members, and hence no Startup handler. Its project
            // has a path in a fresh directory, a default namespace and a DTE for the events file
            // that gets added.
            Mock<CodeClass2> app = Class(VB, "app");
            // The class derives from WindowsFormsApplicationBase as well as ApplicationBase.
            app.Setup(c => c.get_IsDerivedFrom("Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase")).Returns(true);
            app.SetupGet(c => c.Parts).Returns(Dte.Elements(app.Object));
            app.As<CodeClass>().SetupGet(c => c.Members).Returns(Dte.Elements());
            Mock<Project> project = Dte.Project(VSLangProj.PrjKind.prjKindVBProject, new Dictionary<string, object> { { "DefaultNamespace", "Roads" } }, null);
            project.SetupGet(p => p.FullName).Returns(Path.Combine(Toolboxes.NewDir(), "Roads.vbproj"));
            project.SetupGet(p => p.DTE).Returns(new Mock<DTE>().Object);
            Mock<ProjectItem> appFile = new Mock<ProjectItem>();
            appFile.SetupGet(i => i.ContainingProject).Returns(project.Object);
            app.As<CodeClass>().SetupGet(c => c.ProjectItem).Returns(appFile.Object);

            // ApplicationEvents.vb as the IDE adds it, and the class added to it.
            FakeText text = new FakeText("Private Sub MyApplication_Startup()\nEnd Sub");
            Mock<CodeFunction> startup = new Mock<CodeFunction>();
            startup.Setup(f => f.GetEndPoint(vsCMPart.vsCMPartHeader)).Returns(text.Point(text.ToString().IndexOf('\n')));
            Mock<CodeClass2> events = new Mock<CodeClass2>();
            Mock<CodeClass> eventsClass = events.As<CodeClass>();
            eventsClass.SetupGet(c => c.Name).Returns("MyApplication");
            eventsClass.SetupGet(c => c.Members).Returns(Dte.Elements());
            events.SetupGet(c => c.Parts).Returns(Dte.Elements(events.Object));
            // AddFunction only answers for a private Sub named MyApplication_Startup, and AddClass
            // only for a project-level MyApplication; calls of any other shape get null from these
            // loose mocks.
            eventsClass.Setup(c => c.AddFunction("MyApplication_Startup", vsCMFunction.vsCMFunctionSub, It.IsAny<object>(), It.IsAny<object>(), vsCMAccess.vsCMAccessPrivate, It.IsAny<object>()))
                .Returns(startup.Object);
            Mock<CodeNamespace> my = new Mock<CodeNamespace>();
            my.Setup(n => n.AddClass("MyApplication", It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), vsCMAccess.vsCMAccessProject)).Returns(eventsClass.Object);
            Mock<ProjectItem> eventsFile = new Mock<ProjectItem>();
            // AddFromFile on any path returns the events file, whose code model adds the My
            // namespace that then receives the MyApplication class.
            eventsFile.Setup(i => i.FileCodeModel.AddNamespace("My", It.IsAny<object>())).Returns(my.Object);
            eventsClass.SetupGet(c => c.ProjectItem).Returns(eventsFile.Object);
            Mock<ProjectItems> items = new Mock<ProjectItems>();
            items.Setup(i => i.AddFromFile(It.IsAny<string>())).Returns(eventsFile.Object);
            project.SetupGet(p => p.ProjectItems).Returns(items.Object);

            // Passing true asks GetVBAppStartup to create what is missing, and it returns the
            // newly added Startup function.
            Assert.Same(startup.Object, EntryExitCodePointHelper.GetVBAppStartup(app.As<CodeClass>().Object, true));
            // MyApplication has to be declared partial so that it joins the application class
            // declared elsewhere.
            events.VerifySet(c => c.ClassKind = vsCMClassKind.vsCMClassKindPartialClass);
            events.VerifySet(c => c.DataTypeKind = vsCMDataTypeKind.vsCMDataTypeKindPartial);
            // Handles Me.Startup is inserted at the header end, after the parentheses, which makes
            // the new Sub handle the event.
            Assert.Equal("Private Sub MyApplication_Startup() Handles Me.Startup\nEnd Sub", text.ToString());
        }

        [Fact]
        public void LicenseCodeWithNoPlaceForItsShutdownIsReportedAsAFailure()
        {
            // Existing license code in a function that is neither Main, a VB startup event nor in a form.
            FakeText text = new FakeText("void Start()\n{\nRun();\n}\n");
            Mock<CodeClass2> starter = Class(CSharp, null);
            // The text belongs to the Start function, which is neither an entry point nor in a
            // form or VB application class.
            text.Element = Function(text, CSharp, "Start", starter.Object, prjOutputType.prjOutputTypeExe).As<CodeElement>().Object;
            Mock<Project> project = Dte.Project(Dte.CSharpKind, new Dictionary<string, object>(), null);
            project.SetupGet(p => p.DTE).Returns(Mock.Of<DTE>(d => d.UndoContext == new Mock<UndoContext>().Object));
            // The bracket from offset 15 to 21 covers "Run();" and is treated as the existing
            // license code, for which no place for a shutdown call can be found.
            LicenseCodeParts parts = new LicenseCodeParts
            {
                EntryPointClass = starter.As<CodeElement>().Object, LicenseVariable = Variable(starter.Object), LicenseInitializeClass = new Mock<ProjectItem>().Object,
                StartUp = new StartupCodePart { ProductCodes = Products, Bracket = new CodeBracket { StartPoint = text.Point(15), EndPoint = text.Point(21) } },
            };

            // Exactly one failure is returned, and the text stays unchanged because nothing is
            // inserted when the shutdown has no place.
            Assert.Single(new AOInitializeSymbol().AddAOInitializeCode(project.Object, parts));
            Assert.Equal("void Start()\n{\nRun();\n}\n", text.ToString());
        }

        [Fact]
        public void TheLicenseCommandAddsTheInitializerAndTheChosenLicenseToMain()
        {
            // The dialog opens on the codes the project asks for (as the code lookup reads them); the user keeps them.
            string[] products, extensions;
            // The dialog is prepared with codes in their full, prefixed form and hands back the
            // selection without the enum type prefix, the form that generation takes.
            using (AddLicense dialog = new AddLicense())
            {
                dialog.PrepareLicenseOptions(ArcGISProduct.Unknown, new[] { "esriLicenseProductCode.esriLicenseProductCodeEngine" },
                    new[] { "esriLicenseExtensionCode.esriLicenseExtensionCodeNetwork" }, true);
                products = dialog.SelectedProducts;
                extensions = dialog.SelectedExtensions;
                Assert.True(dialog.ShutDownApplication);
            }
            Assert.Equal(new[] { "esriLicenseProductCodeEngine" }, products);
            Assert.Equal(new[] { "esriLicenseExtensionCodeNetwork" }, extensions);

            Mock<References> references = new Mock<References>();
            Mock<VSProject> vsProject = new Mock<VSProject>();
            vsProject.SetupGet(p => p.References).Returns(references.Object);
            // A C# console project with a default namespace and an output type, a VSProject for
            // references, and an item list that starts empty.
            Mock<Project> project = Dte.Project(Dte.CSharpKind, new Dictionary<string, object>
            {
                { "DefaultNamespace", "Roads.Licensing" }, { "OutputType", (int)prjOutputType.prjOutputTypeExe },
            }, vsProject.Object);
            project.SetupGet(p => p.FullName).Returns(Path.Combine(Toolboxes.NewDir(), "Roads.csproj"));
            Mock<UndoContext> undo = new Mock<UndoContext>();
            project.SetupGet(p => p.DTE).Returns(Mock.Of<DTE>(d => d.UndoContext == undo.Object));
            Mock<ProjectItems> items = new Mock<ProjectItems>();
            // A new enumerator is returned on each call, so the items can be walked more than
            // once.
            items.Setup(i => i.GetEnumerator()).Returns(() => new ArrayList().GetEnumerator());
            project.SetupGet(p => p.ProjectItems).Returns(items.Object);

            // The initializer file the template adds: as in the IDE, a C# project's add call returns null.
            string template = Path.Combine(PackageUtility.SDKPackageXMLDir, "LicenseInitializer.cs");
            // The real template text is used. The namespace header runs from just after "namespace
            // " to the end of that line and is replaced by the project's default namespace.
            FakeText file = new FakeText(File.ReadAllText(template).Replace("\r\n", "\n"));
            int header = file.ToString().IndexOf("namespace ") + "namespace ".Length;
            Mock<CodeNamespace> ns = new Mock<CodeNamespace>();
            ns.SetupGet(n => n.FullName).Returns("LicenseInitializerNamespace");
            ns.Setup(n => n.GetStartPoint(vsCMPart.vsCMPartHeader)).Returns(file.Point(header));
            ns.Setup(n => n.GetEndPoint(vsCMPart.vsCMPartHeader)).Returns(file.Point(file.ToString().IndexOf('\n', header)));
            ns.As<CodeElement>().SetupGet(e => e.Kind).Returns(vsCMElement.vsCMElementNamespace);
            Mock<FileCodeModel> model = new Mock<FileCodeModel>();
            model.SetupGet(m => m.CodeElements).Returns(Dte.Elements(ns.Object));
            Mock<ProjectItem> added = new Mock<ProjectItem>();
            added.SetupGet(i => i.FileCodeModel).Returns(model.Object);
            // After AddFromTemplate returns null, the added file is found again by looking it up
            // by name.
            items.Setup(i => i.Item("LicenseInitializer.cs")).Returns(added.Object);

            // Program.cs of the console project, with its static Main.
            FakeText text = new FakeText("class Program\n{\nstatic void Main()\n{\nRun();\n}\n}\n");
            Mock<ProjectItem> programFile = Dte.CodeFile(text, null);
            programFile.SetupGet(i => i.ContainingProject).Returns(project.Object);
            Mock<CodeClass2> program = Class(CSharp, null);
            program.As<CodeElement>().SetupGet(e => e.ProjectItem).Returns(programFile.Object);
            Mock<CodeFunction> main = Function(text, CSharp, "Main", program.Object, prjOutputType.prjOutputTypeExe);
            main.SetupGet(f => f.ProjectItem).Returns(programFile.Object);
            main.SetupGet(f => f.IsShared).Returns(true);
            // The body starts at Run(); and ends at Main's closing brace; the startup code goes
            // before Run(); and the shutdown call at the end.
            main.Setup(f => f.GetStartPoint(vsCMPart.vsCMPartBody)).Returns(text.Point(text.ToString().IndexOf("Run();")));
            main.Setup(f => f.GetEndPoint(vsCMPart.vsCMPartBody)).Returns(text.Point(text.ToString().IndexOf("}\n}")));
            text.Element = main.As<CodeElement>().Object;
            program.SetupGet(c => c.Parts).Returns(Dte.Elements(program.Object));
            program.As<CodeClass>().SetupGet(c => c.Members).Returns(Dte.Elements(main.Object));
            Mock<CodeVariable> variable = new Mock<CodeVariable>();
            variable.SetupAllProperties();
            variable.SetupGet(v => v.Name).Returns("m_AOLicenseInitializer");
            variable.SetupGet(v => v.Type.AsFullName).Returns("LicenseInitializer");
            // AddVariable only answers for a private field named m_AOLicenseInitializer of type
            // LicenseInitializer. SetupAllProperties lets the test read back the InitExpression
            // and IsShared values the code sets.
            program.Setup(c => c.AddVariable("m_AOLicenseInitializer", "LicenseInitializer", null, vsCMAccess.vsCMAccessPrivate, null)).Returns(variable.Object);

            LicenseCodeParts parts = new LicenseCodeParts { EntryPointClass = program.As<CodeElement>().Object, StartUp = new StartupCodePart() };
            parts.StartUp.ProductCodes = products;
            parts.StartUp.ExtensionCodes = extensions;
            parts.StartUp.ShutdownWhenFail = true;

            // An empty result means every step succeeded without a reported failure.
            Assert.Empty(new AOInitializeSymbol().AddAOInitializeCode(project.Object, parts));

            items.Verify(i => i.AddFromTemplate(template, "LicenseInitializer.cs"));
            Assert.Contains("namespace Roads.Licensing\n{", file.ToString());
            // The added reference is the System assembly from the install's .NET folder.
            references.Verify(r => r.Add(Path.Combine(InstallConfiguration.ArcGISInstallDotNet(ArcGISProduct.Unknown), "ESRI.ArcGIS.System.dll")));
            // The field is static and created inline, so the static Main can use it.
            Assert.Equal("new LicenseInitializer()", variable.Object.InitExpression);
            Assert.True(variable.Object.IsShared);
            // SetAborted is never called, so the undo context was not rolled back.
            undo.Verify(u => u.SetAborted(), Times.Never());
            // The using directive goes at the top of the file, the startup block before Run(); and
            // the shutdown call with its warning at the end of Main.
            Assert.Equal("using ESRI.ArcGIS.esriSystem;\nclass Program\n{\nstatic void Main()\n{\n" +
                "//ESRI License Initializer generated code.\n" +
                "if (!m_AOLicenseInitializer.InitializeApplication(new esriLicenseProductCode[]{esriLicenseProductCode.esriLicenseProductCodeEngine},\n" +
                "new esriLicenseExtensionCode[] {esriLicenseExtensionCode.esriLicenseExtensionCodeNetwork})) {\n" +
                "System.Console.WriteLine(m_AOLicenseInitializer.LicenseMessage());\n" +
                "System.Console.WriteLine(\"This application could not initialize with the correct ArcGIS license and will shutdown.\");\n" +
                "m_AOLicenseInitializer.ShutdownApplication();\nreturn;\n}\n" +
                "Run();\n" +
                "//ESRI License Initializer generated code.\n//Do not make any call to ArcObjects after ShutDownApplication()\n" +
                "m_AOLicenseInitializer.ShutdownApplication();\n}\n}\n", text.ToString().Replace(NL, "\n"));
        }
    }
}
