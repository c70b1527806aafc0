/*
 * These tests cover component category registration: which classes are eligible COM classes, how
 * COM registration is read across configurations, and the code the category picker writes into a
 * class and reads back. CodeClassIn builds a C# class inside a class library project. Its
 * AddImport and References.Add calls append to lists the caller passes in, and the class text
 * lives in a FakeText, so written code can be inspected, read back by AddRegistration and compiled
 * with CSharpCodeProvider. The wizard test also answers the AddClassWizard form through
 * User.Answers, while RunStarted shows it.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ESRI.ArcGIS.Integration.VS2005;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.TemplateWizard;
using Moq;
using VSLangProj;
using Xunit;

namespace Tests
{
    /// <summary>Component category registration: eligible classes, the category and base component data, and the code.</summary>
    public class RegistrationTests : IClassFixture<NoShell>
    {
        /// <summary>
        /// Category ids passed to picker.Select and compared with CheckedCategories; the
        /// registration code names them as in "GxCommands.Register(regKey);".
        /// </summary>
        private const string MxCommands = "{BB6548F1-DD6A-44AE-8F01-847E60D3F436}";
        private const string MxExtension = "{17814360-69F4-43E8-AAA3-C9D4E1F44866}";
        private const string GxCommands = "{8F3F4A48-DEC2-4138-A0BD-C3ECC8F1AFA2}";

        /// <summary>
        /// Name is the text after the last dot, e.g.
        /// "System.Runtime.InteropServices.ComVisibleAttribute" gives "ComVisibleAttribute". A name
        /// with no dot is kept whole, since LastIndexOf returns -1.
        /// </summary>
        private static CodeAttribute Attribute(string fullName, string value)
        {
            Mock<CodeAttribute> attribute = new Mock<CodeAttribute>();
            attribute.SetupGet(a => a.FullName).Returns(fullName);
            attribute.SetupGet(a => a.Name).Returns(fullName.Substring(fullName.LastIndexOf('.') + 1));
            attribute.SetupGet(a => a.Value).Returns(value);
            return attribute.Object;
        }

        private static CodeClass Class(bool isAbstract, vsCMAccess access, params CodeAttribute[] attributes)
        {
            Mock<CodeClass> cclass = new Mock<CodeClass>();
            cclass.SetupGet(c => c.IsAbstract).Returns(isAbstract);
            cclass.SetupGet(c => c.Access).Returns(access);
            cclass.SetupGet(c => c.Attributes).Returns(Dte.Elements(attributes));
            return cclass.Object;
        }

        [Fact]
        public void EligibleClassesArePublicConcreteCOMClasses()
        {
            const string CSharp = CodeModelLanguageConstants.vsCMLanguageCSharp, VB = CodeModelLanguageConstants.vsCMLanguageVB;
            Assert.True(IDEWorker.IsEligibleCOMClass(Class(false, vsCMAccess.vsCMAccessPublic), CSharp));
            Assert.True(IDEWorker.IsEligibleCOMClass(Class(false, vsCMAccess.vsCMAccessPublic, Attribute("System.Runtime.InteropServices.ComVisibleAttribute", "true")), CSharp));
            Assert.False(IDEWorker.IsEligibleCOMClass(Class(false, vsCMAccess.vsCMAccessPublic, Attribute("System.Runtime.InteropServices.ComVisibleAttribute", "false")), CSharp));
            Assert.False(IDEWorker.IsEligibleCOMClass(Class(true, vsCMAccess.vsCMAccessPublic), CSharp));
            Assert.False(IDEWorker.IsEligibleCOMClass(Class(false, vsCMAccess.vsCMAccessProject), CSharp));
            Assert.True(IDEWorker.IsEligibleCOMClass(Class(false, vsCMAccess.vsCMAccessPublic, Attribute("Microsoft.VisualBasic.ComClassAttribute", "")), VB));
            Assert.False(IDEWorker.IsEligibleCOMClass(Class(false, vsCMAccess.vsCMAccessPublic), VB));
        }

        [Fact]
        public void ProjectClassesAreFoundPastItsFilesWithoutCode()
        {
            Mock<CodeClass> zoom = new Mock<CodeClass>();
            zoom.As<CodeElement>().SetupGet(e => e.Kind).Returns(vsCMElement.vsCMElementClass);
            zoom.SetupGet(c => c.Access).Returns(vsCMAccess.vsCMAccessPublic);
            zoom.SetupGet(c => c.Attributes).Returns(Dte.Elements());
            Mock<FileCodeModel> model = new Mock<FileCodeModel>();
            model.SetupGet(m => m.Language).Returns(CodeModelLanguageConstants.vsCMLanguageCSharp);
            model.SetupGet(m => m.CodeElements).Returns(Dte.Elements(zoom.Object));
            Mock<ProjectItem> plainFile = new Mock<ProjectItem>(), codeFile = new Mock<ProjectItem>();
            codeFile.SetupGet(i => i.FileCodeModel).Returns(model.Object);
            Mock<ProjectItems> items = new Mock<ProjectItems>();
            items.Setup(i => i.GetEnumerator()).Returns(() => new[] { plainFile.Object, codeFile.Object }.GetEnumerator());
            Mock<Project> project = new Mock<Project>();
            project.SetupGet(p => p.ProjectItems).Returns(items.Object);
            plainFile.SetupGet(i => i.ContainingProject).Returns(project.Object);

            Assert.Equal(new object[] { zoom.Object }, IDEWorker.EligibleCOMClasses(project.Object).ToArray());
        }

        [Fact]
        public void ConfigurationsThatDisagreeOnCOMRegistrationGiveAnIndeterminateState()
        {
            // The project built by CodeClassIn is reused; its ConfigurationManager is given two
            // buildable configurations.
            Project project = CodeClassIn(new FakeText(""), new List<string>(), new List<string>()).ProjectItem.ContainingProject;
            List<Configuration> configs = new List<Configuration>();
            Mock.Get(project.ConfigurationManager).Setup(c => c.GetEnumerator()).Returns(() => configs.GetEnumerator());
            // One configuration registers for COM interop and one does not, so they disagree.
            foreach (bool register in new[] { false, true })
            {
                Mock<Configuration> config = new Mock<Configuration>();
                config.SetupGet(c => c.IsBuildable).Returns(true);
                config.SetupGet(c => c.Properties).Returns(Dte.Properties(new Dictionary<string, object> { { "RegisterForComInterop", register } }));
                configs.Add(config.Object);
            }

            Assert.Equal(CheckState.Indeterminate, DTEProperties.GetRegisterForCOMInterop(project));
        }

        /// <summary>
        /// Sorting is ordinal, so comparisons ignore collection order; "{178…" sorts before "{BB…"
        /// because '1' &lt; 'B'.
        /// </summary>
        private static string[] ToArray(StringCollection collection)
        {
            string[] items = new string[collection.Count];
            collection.CopyTo(items, 0);
            Array.Sort(items, StringComparer.Ordinal);
            return items;
        }

        /// <summary>A C# class in a FakeText, in a class library project whose references and imports are recorded.</summary>
        private static CodeClass CodeClassIn(FakeText text, List<string> imports, List<string> references)
        {
            Mock<FileCodeModel2> model = new Mock<FileCodeModel2>();
            // The file starts with no code elements, so every import the code under test asks for
            // is added.
            model.SetupGet(m => m.CodeElements).Returns(Dte.Elements());
            // Each AddImport records its namespace, in call order.
            model.Setup(m => m.AddImport(It.IsAny<string>(), It.IsAny<object>(), It.IsAny<string>())).Callback((string ns, object pos, string alias) => imports.Add(ns));
            Mock<References> refs = new Mock<References>();
            // Only file names are recorded, e.g. "ESRI.ArcGIS.ADF.dll".
            refs.Setup(r => r.Add(It.IsAny<string>())).Callback((string file) => references.Add(Path.GetFileName(file))).Returns((Reference)null);
            Mock<VSProject> vsProject = new Mock<VSProject>();
            vsProject.SetupGet(p => p.References).Returns(refs.Object);
            Mock<Project> project = Dte.Project(Dte.CSharpKind, new Dictionary<string, object>
            {
                { "OutputType", (int)prjOutputType.prjOutputTypeLibrary }, { "ProjectType", (int)prjProjectType.prjProjectTypeLocal },
            }, vsProject.Object);
            Mock<ConfigurationManager> configs = new Mock<ConfigurationManager>();
            // No configurations by default; a test can replace this setup.
            configs.Setup(c => c.GetEnumerator()).Returns(() => new ArrayList().GetEnumerator());
            project.SetupGet(p => p.ConfigurationManager).Returns(configs.Object);
            Mock<ProjectItem> item = new Mock<ProjectItem>();
            item.SetupGet(i => i.FileCodeModel).Returns(model.Object);
            item.SetupGet(i => i.ContainingProject).Returns(project.Object);

            Mock<CodeClass> cclass = new Mock<CodeClass>();
            cclass.As<CodeElement>().SetupGet(e => e.Kind).Returns(vsCMElement.vsCMElementClass);
            cclass.SetupGet(c => c.Language).Returns(CodeModelLanguageConstants.vsCMLanguageCSharp);
            cclass.SetupGet(c => c.FullName).Returns("Tools.Zoom");
            // The points are read from the text on each call, so they follow edits made by the
            // code under test.
            cclass.SetupGet(c => c.StartPoint).Returns(() => text.Point(0));
            cclass.SetupGet(c => c.EndPoint).Returns(() => text.End);
            cclass.SetupGet(c => c.Members).Returns(Dte.Elements());
            cclass.SetupGet(c => c.ProjectItem).Returns(item.Object);
            return cclass.Object;
        }

        [Fact]
        public void RegistrationCodeIsWrittenAndReadBack()
        {
            FakeText text = new FakeText("public class Zoom\n{\n}");
            List<string> imports = new List<string>(), references = new List<string>();
            CodeClass cclass = CodeClassIn(text, imports, references);
            ComponentCategoryPicker picker = new ComponentCategoryPicker();
            CodeClassCategory written = new CodeClassCategory(cclass);
            // Two categories are chosen, and the extension's LoadOnStartup is set to false.
            picker.Select(written, new StringCollection { MxCommands, MxExtension });
            written.SetCustomProperty(MxExtension, "LoadOnStartup", false);

            picker.OutputCode(cclass);

            // Writing the registration adds the CATIDs import and the ADF reference.
            Assert.Equal(new[] { "ESRI.ArcGIS.ADF.CATIDs" }, imports.ToArray());
            Assert.Equal(new[] { "ESRI.ArcGIS.ADF.dll" }, references.ToArray());
            // Reading the class back must recover the written version, both categories and the
            // custom property.
            CodeClassCategory read = AddRegistration.ReadRegistration(cclass, picker);
            Assert.Equal(IntegrationVersion.VS2005, read.CodeVersion);
            Assert.False(read.CodeDeletionWarning);
            Assert.Equal(new[] { MxExtension, MxCommands }, ToArray(read.CheckedCategories));
            Assert.Equal(false, read.GetCustomProperty(MxExtension, "LoadOnStartup"));
            // The region to replace starts at "#region", the 7 characters read here.
            Assert.Equal("#region", read.ReplaceStartPoint.CreateEditPoint().GetText(7));
            // It ends two characters short of the text's end.
            Assert.Equal(text.Text.Length - 2, FakeText.Offset(read.ReplaceEndPoint));

            // The written class compiles against the install's category classes.
            CompilerParameters options = new CompilerParameters(new[] { Path.Combine(InstallConfiguration.ArcGISInstallDotNet(ArcGISProduct.Unknown), "ESRI.ArcGIS.ADF.dll") });
            // The using is prepended because imports go to the mocked code model, not to the text;
            // any errors show the whole text.
            CompilerResults results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, "using ESRI.ArcGIS.ADF.CATIDs;\n" + text);
            Assert.False(results.Errors.HasErrors, text.ToString());
        }

        [Fact]
        public void ExistingRegistrationIsReplacedWithTheCheckedCategories()
        {
            FakeText text = new FakeText("public class Zoom\n{\n}");
            CodeClass cclass = CodeClassIn(text, new List<string>(), new List<string>());
            ComponentCategoryPicker picker = new ComponentCategoryPicker();
            // A first GxCommands registration is written and then replaced.
            picker.Select(new CodeClassCategory(cclass), new StringCollection { GxCommands });
            picker.OutputCode(cclass);

            new AddRegistration().DoRegistration(null, new ArrayList { cclass }, false);

            string code = text.ToString();
            // After the replacement there is exactly one region and one GxCommands Register call.
            Assert.Equal(code.IndexOf("#region"), code.LastIndexOf("#region"));
            Assert.Contains("GxCommands.Register(regKey);", code);
            Assert.Equal(code.IndexOf("GxCommands.Register(regKey);"), code.LastIndexOf("GxCommands.Register(regKey);"));
        }

        [Fact]
        public void RegistrationFunctionsOfTheUsersOwnAreMarkedForAWarning()
        {
            FakeText text = new FakeText("public class Zoom\n{\n[ComRegisterFunction]\nstatic void Reg(Type t)\n{\nMxCommands.Register(regKey);\n}\n}");
            CodeClass cclass = CodeClassIn(text, new List<string>(), new List<string>());
            Mock<CodeFunction> register = new Mock<CodeFunction>();
            register.As<CodeElement>();
            // A function with ComRegisterFunction, whose span is set inside the class text, makes
            // the class's registration the user's own.
            register.SetupGet(f => f.Attributes).Returns(Dte.Elements(Attribute("System.Runtime.InteropServices.ComRegisterFunctionAttribute", "")));
            register.SetupGet(f => f.StartPoint).Returns(text.Point(19));
            register.SetupGet(f => f.EndPoint).Returns(text.Point(text.Text.Length - 2));
            Mock.Get(cclass).SetupGet(c => c.Members).Returns(Dte.Elements(register.Object));

            CodeClassCategory read = AddRegistration.ReadRegistration(cclass, new ComponentCategoryPicker());

            // Such code is reported as Custom, with a deletion warning, and its categories are
            // still read from the Register call.
            Assert.Equal(IntegrationVersion.Custom, read.CodeVersion);
            Assert.True(read.CodeDeletionWarning);
            Assert.Equal(new[] { MxCommands }, ToArray(read.CheckedCategories));
        }

        [Fact]
        public void TheAddClassWizardBuildsTheNewClassFromTheChosenBaseComponent()
        {
            FakeText text = new FakeText("public class Zoom\n{\n}");
            List<string> imports = new List<string>(), references = new List<string>(), implemented = new List<string>();
            CodeClass cclass = CodeClassIn(text, imports, references);
            // Each interface added is recorded and answered with an interface that has no members.
            Mock.Get(cclass).Setup(c => c.AddImplementedInterface(It.IsAny<object>(), -1)).Returns((object name, object position) =>
            {
                implemented.Add((string)name);
                Mock<CodeInterface> itf = new Mock<CodeInterface>();
                itf.SetupGet(i => i.Members).Returns(Dte.Elements());
                return itf.Object;
            });
            Mock<FileCodeModel> model = new Mock<FileCodeModel>();
            model.SetupGet(m => m.CodeElements).Returns(Dte.Elements(cclass));
            Mock<ProjectItem> item = new Mock<ProjectItem>();
            item.SetupGet(i => i.FileCodeModel).Returns(model.Object);
            string[] products = null, groups = null, bases = null;
            Task user = User.Answers<AddClassWizard>(wizardForm =>
            {
                ComboBox product = User.Find<ComboBox>(wizardForm, "cboProduct");
                products = product.Items.Cast<string>().ToArray();
                product.SelectedItem = "Engine";
                groups = User.Find<ComboBox>(wizardForm, "cboGroup").Items.Cast<string>().ToArray();
                ListBox baseList = User.Find<ListBox>(wizardForm, "lstBases");
                bases = baseList.Items.Cast<string>().ToArray();
                baseList.SelectedItem = "Base Tool";
                User.Find<Button>(wizardForm, "btnFinish").PerformClick();
            });

            AddClassItemWizard wizard = new AddClassItemWizard();
            // Record.Exception keeps a failure in RunStarted from skipping User.Answered; the
            // exception is asserted null afterwards.
            Exception started = Record.Exception(() => wizard.RunStarted(null, new Dictionary<string, string>(), WizardRunKind.AsNewItem, null));
            User.Answered(user);
            Assert.Null(started);
            // The item and then the end of the run are reported, in the order the template engine
            // uses, which writes the class.
            wizard.ProjectItemFinishedGenerating(item.Object);
            wizard.RunFinished();

            // The stand-in install has the Desktop and Engine kits: only their base components are offered.
            Assert.Equal(new[] { "All", "Desktop", "Engine" }, products);
            Assert.Equal(new[] { "Commands" }, groups);
            Assert.Equal(new[] { "Base Command", "Base Tool" }, bases);
            // Base Tool implements both ICommand and ITool, in this order.
            Assert.Equal(new[] { "ESRI.ArcGIS.SystemUI.ICommand", "ESRI.ArcGIS.SystemUI.ITool" }, implemented.ToArray());
            Assert.Equal(new[] { "ESRI.ArcGIS.SystemUI.dll", "ESRI.ArcGIS.ADF.dll" }, references.ToArray());
            Assert.Equal(new[] { "ESRI.ArcGIS.ADF.CATIDs" }, imports.ToArray());
            // Engine's category of the base component is registered.
            Assert.Contains("#region Component category registration", text.ToString());
            // With Engine chosen, the Controls category is registered and the Desktop one is not.
            Assert.Contains("ControlsCommands.Register(regKey);", text.ToString());
            Assert.DoesNotContain("MxCommands", text.ToString());
        }
    }
}
