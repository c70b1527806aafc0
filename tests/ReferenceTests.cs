using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using ESRI.ArcGIS.Integration.VS2005;
using EnvDTE;
using EnvDTE80;
using Moq;
using VSLangProj;
using VSLangProj80;
using VsWebSite;
using Xunit;

namespace Tests
{
    /// <summary>ArcGIS references of a project or web site, their cached namespaces and the using directives.</summary>
    public class ReferenceTests
    {
        private const string EsriToken = "8fc3cc631e44ad86";

        private static string DotNet(string name)
        {
            return Path.Combine(InstallConfiguration.ArcGISInstallDotNet(ArcGISProduct.Unknown), name + ".dll");
        }

        private static Mock<Reference3> ProjectReference(string name, string token, bool specificVersion)
        {
            Mock<Reference3> reference = new Mock<Reference3>();
            reference.SetupProperty(r => r.SpecificVersion, specificVersion);
            // The interop interfaces declare their members again: the code reads them through Reference.
            Mock<Reference> asReference = reference.As<Reference>();
            asReference.SetupGet(r => r.Name).Returns(name);
            asReference.SetupGet(r => r.Path).Returns(DotNet(name));
            asReference.SetupGet(r => r.Type).Returns(prjReferenceType.prjReferenceTypeAssembly);
            asReference.SetupGet(r => r.PublicKeyToken).Returns(token);
            return reference;
        }

        private static Mock<Project> ProjectWith(params Mock<Reference3>[] existing)
        {
            Mock<References> references = new Mock<References>();
            List<Reference> list = new List<Reference>();
            foreach (Mock<Reference3> reference in existing)
            {
                list.Add(reference.Object);
                references.Setup(r => r.Find(((Reference)reference.Object).Name)).Returns(reference.Object);
            }
            references.Setup(r => r.GetEnumerator()).Returns(() => list.GetEnumerator());
            Mock<VSProject> vsProject = new Mock<VSProject>();
            vsProject.SetupGet(p => p.References).Returns(references.Object);
            return Dte.Project(Dte.CSharpKind, new Dictionary<string, object>(), vsProject.Object);
        }

        [Fact]
        public void ProjectReferencesAreResolvedInTheInstallWithoutSpecificVersion()
        {
            Mock<Reference3> existing = ProjectReference("ESRI.ArcGIS.System", EsriToken, true);
            Mock<Project> project = ProjectWith(existing);
            Mock<References> references = Mock.Get(((VSProject)project.Object.Object).References);
            Mock<Reference3> added = ProjectReference("ESRI.ArcGIS.ADF", EsriToken, true);
            references.Setup(r => r.Add(DotNet("ESRI.ArcGIS.ADF"))).Returns(added.Object);

            IDEWorker.AddReferences(project.Object, new StringCollection { "ESRI.ArcGIS.System", "ESRI.ArcGIS.ADF" }, false);

            references.Verify(r => r.Add(It.IsAny<string>()), Times.Once());
            Assert.False(existing.Object.SpecificVersion);
            Assert.False(added.Object.SpecificVersion);
        }

        [Fact]
        public void WebSiteReferencesAreAddedFromTheInstallFiles()
        {
            Mock<AssemblyReferences> references = new Mock<AssemblyReferences>();
            Mock<VSWebSite> site = new Mock<VSWebSite>();
            site.SetupGet(s => s.References).Returns(references.Object);
            Mock<Project> project = Dte.Project("{E24C65DC-7377-472b-9ABA-BC803B73C61A}", new Dictionary<string, object>(), site.Object);

            IDEWorker.AddReferences(project.Object, new StringCollection { "ESRI.ArcGIS.SystemUI" }, false);

            references.Verify(r => r.AddFromFile(DotNet("ESRI.ArcGIS.SystemUI")), Times.Once());
        }

        [Fact]
        public void OnlyReferencesWithTheInstallsTokenAreArcGISReferences()
        {
            Mock<Project> project = ProjectWith(ProjectReference("ESRI.ArcGIS.System", EsriToken, false), ProjectReference("Other.Lib", "b77a5c561934e089", false));
            Assert.Equal(new[] { "ESRI.ArcGIS.System" }, IDEWorker.GetESRIReferences(project.Object, false).ToArray());

            Mock<AssemblyReferences> references = new Mock<AssemblyReferences>();
            references.SetupGet(r => r.Count).Returns(2);
            string[] strongNames = { "ESRI.ArcGIS.Carto, Version=9.3.0.0, Culture=neutral, PublicKeyToken=" + EsriToken, "System.Web, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" };
            for (int i = 0; i < 2; i++)
            {
                Mock<AssemblyReference> reference = new Mock<AssemblyReference>();
                reference.SetupGet(r => r.StrongName).Returns(strongNames[i]);
                reference.SetupGet(r => r.Name).Returns(strongNames[i].Split(',')[0]);
                references.Setup(r => r.Item(i + 1)).Returns(reference.Object);
            }
            Mock<VSWebSite> site = new Mock<VSWebSite>();
            site.SetupGet(s => s.References).Returns(references.Object);

            Assert.Equal(new[] { "ESRI.ArcGIS.Carto" }, IDEWorker.GetESRIReferences(Dte.Project("", new Dictionary<string, object>(), site.Object).Object, false).ToArray());
        }

        [Fact]
        public void CachedNamespacesAreThoseOfTheArcGISReferences()
        {
            Mock<Project> project = ProjectWith(ProjectReference("ESRI.ArcGIS.System", EsriToken, false));
            Mock<Globals> globals = new Mock<Globals>();
            globals.Setup(g => g.get_VariableExists(AddReferences.EsriImportCache)).Returns(true);
            globals.Setup(g => g.get_VariableExists(It.Is<string>(s => s != AddReferences.EsriImportCache))).Returns(false);
            globals.SetupGet(g => g[It.IsAny<string>()]).Returns("ESRI.ArcGIS.esriSystem|ESRI.ArcGIS.ADF.CATIDs|System.Xml");
            project.SetupGet(p => p.Globals).Returns(globals.Object);

            Assert.Equal(new[] { "ESRI.ArcGIS.esriSystem" }, AddReferences.GetESRICacheNamespaces(project.Object).ToArray());
        }

        [Fact]
        public void UsingDirectivesGoOnTopOnceEachCommentedOnesDoNotCount()
        {
            FakeText text = new FakeText("// Copyright header\nusing ESRI.ArcGIS.esriSystem;\n// using ESRI.ArcGIS.Carto;\nclass A {}\n");
            ProjectItem file = Dte.CodeFile(text, null).Object;

            Task add = Task.Run(() => CodePump.AddUsingStatements(new[] { "ESRI.ArcGIS.esriSystem", "ESRI.ArcGIS.Carto", "ESRI.ArcGIS.Carto" }, file, true));

            Assert.True(add.Wait(TimeSpan.FromSeconds(20)), "the duplicate check did not end");
            Assert.Equal("using ESRI.ArcGIS.Carto;" + Environment.NewLine + "// Copyright header\nusing ESRI.ArcGIS.esriSystem;\n// using ESRI.ArcGIS.Carto;\nclass A {}\n", text.ToString());
        }

        [Fact]
        public void WithoutTheDuplicateCheckEveryUsingIsWritten()
        {
            FakeText text = new FakeText("using ESRI.ArcGIS.esriSystem;\n");

            CodePump.AddUsingStatements(new[] { "ESRI.ArcGIS.esriSystem" }, Dte.CodeFile(text, null).Object, false);

            Assert.Equal("using ESRI.ArcGIS.esriSystem;" + Environment.NewLine + "using ESRI.ArcGIS.esriSystem;\n", text.ToString());
        }

        [Fact]
        public void TheCodeModelAddsOnlyMissingImports()
        {
            Mock<FileCodeModel2> model = new Mock<FileCodeModel2>();
            Mock<CodeElements> elements = new Mock<CodeElements>();
            Mock<CodeElement> existing = new Mock<CodeElement>();
            existing.SetupGet(e => e.Kind).Returns(vsCMElement.vsCMElementImportStmt);
            elements.Setup(e => e.Item("ESRI.ArcGIS.esriSystem")).Returns(existing.Object);
            elements.Setup(e => e.Item("ESRI.ArcGIS.ADF.CATIDs")).Throws(new ArgumentException());
            model.SetupGet(m => m.CodeElements).Returns(elements.Object);

            CodePump.AddUsingStatements(new[] { "ESRI.ArcGIS.esriSystem", "ESRI.ArcGIS.ADF.CATIDs" }, Dte.CodeFile(new FakeText(""), model.Object).Object, true);

            model.Verify(m => m.AddImport("ESRI.ArcGIS.ADF.CATIDs", It.IsAny<object>(), ""), Times.Once());
            model.Verify(m => m.AddImport("ESRI.ArcGIS.esriSystem", It.IsAny<object>(), It.IsAny<string>()), Times.Never());
        }
    }
}
