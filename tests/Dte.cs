using System.Collections.Generic;
using EnvDTE;
using Moq;

namespace Tests
{
    /// <summary>Moq'd automation objects of the IDE.</summary>
    internal static class Dte
    {
        public const string CSharpKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";

        /// <summary>Properties whose values can be read and set (Value or let_Value) by name.</summary>
        public static Properties Properties(Dictionary<string, object> values)
        {
            Mock<Properties> props = new Mock<Properties>();
            foreach (string name in new List<string>(values.Keys))
            {
                // Each property's getter and setters close over its own key and read or write the
                // caller's dictionary at call time, so a value set through one route is seen by
                // the getter and by the test.
                string key = name;
                Mock<Property> prop = new Mock<Property>();
                prop.SetupGet(p => p.Value).Returns(() => values[key]);
                prop.SetupSet(p => p.Value = It.IsAny<object>()).Callback((object v) => values[key] = v);
                // let_Value is the COM-style setter; wiring it as well as the Value setter means
                // either way of assigning lands in the same dictionary entry.
                prop.Setup(p => p.let_Value(It.IsAny<object>())).Callback((object v) => values[key] = v);
                // Only names already in the dictionary are set up; Item with any other name gets
                // the loose mock's default, null, so new properties cannot be added this way.
                props.Setup(p => p.Item(key)).Returns(prop.Object);
            }
            return props.Object;
        }

        /// <summary>A code model collection of the items (1-based Item, as in the IDE).</summary>
        public static CodeElements Elements(params object[] items)
        {
            Mock<CodeElements> elements = new Mock<CodeElements>();
            elements.SetupGet(e => e.Count).Returns(items.Length);
            // The lambda hands out a fresh enumerator on each call; a single enumerator returned
            // by value would be used up after the first foreach.
            elements.Setup(e => e.GetEnumerator()).Returns(() => items.GetEnumerator());
            // Converts the IDE's 1-based index: Item(1) gives items[0]. The index must be a boxed
            // int and each item a CodeElement, or the casts throw InvalidCastException.
            elements.Setup(e => e.Item(It.IsAny<object>())).Returns((object i) => (CodeElement)items[(int)i - 1]);
            return elements.Object;
        }

        public static Mock<Project> Project(string kind, Dictionary<string, object> properties, object projectObject)
        {
            Mock<Project> project = new Mock<Project>();
            project.SetupGet(p => p.Kind).Returns(kind);
            project.SetupGet(p => p.Properties).Returns(Properties(properties));
            project.SetupGet(p => p.Object).Returns(projectObject);
            return project;
        }

        /// <summary>A C# code file whose document is the text.</summary>
        public static Mock<ProjectItem> CodeFile(FakeText text, object codeModel)
        {
            Mock<TextDocument> doc = new Mock<TextDocument>();
            doc.SetupGet(d => d.Language).Returns("CSharp");
            // The selection is made once, so every read of Selection returns the same object and
            // its anchor and active ends carry over between calls.
            TextSelection selection = text.Selection();
            doc.SetupGet(d => d.Selection).Returns(selection);
            // Each read makes a new point at offset 0 that the FakeText tracks, so it moves with
            // later edits.
            doc.SetupGet(d => d.StartPoint).Returns(() => text.Point(0));
            Mock<Document> document = new Mock<Document>();
            document.Setup(d => d.Object("TextDocument")).Returns(doc.Object);
            Mock<ProjectItem> item = new Mock<ProjectItem>();
            item.Setup(i => i.Open(EnvDTE.Constants.vsViewKindCode)).Returns(new Mock<Window>().Object);
            item.SetupGet(i => i.Document).Returns(document.Object);
            // codeModel must be null or implement FileCodeModel, or the cast throws when the item
            // is built.
            item.SetupGet(i => i.FileCodeModel).Returns((FileCodeModel)codeModel);
            return item;
        }
    }
}
