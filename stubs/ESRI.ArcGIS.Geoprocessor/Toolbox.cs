// Stand-in for the GIS install's toolbox objects (see README: stubs/). A toolbox here is the
// stand-in's own XML in the .tbx file:
//   <toolbox alias="mytools">
//     <tool name="Clip" description="..." metadata="Clip_mytools.xml">
//       <parameter name="in_features" displayName="Input Features" dataType="GPFeatureLayer"
//                  direction="Input|Output" type="Required|Optional|Derived"/>
//     </tool>
//   </toolbox>
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Geoprocessing
{
    public enum esriGPParameterDirection
    {
        esriGPParameterDirectionInput,
        esriGPParameterDirectionOutput
    }

    public enum esriGPParameterType
    {
        esriGPParameterTypeRequired,
        esriGPParameterTypeOptional,
        esriGPParameterTypeDerived
    }

    public interface IToolboxWorkspace : IWorkspace
    {
        IGPToolbox OpenToolbox(string name);
    }

    public interface IGPToolbox
    {
        IGPTool OpenTool(string name);
    }

    public interface IGPTool
    {
        string Description { get; }
        IArray ParameterInfo { get; }
    }

    public interface IGPFunctionTool
    {
        IGPFunction Function { get; }
    }

    public interface IGPFunction
    {
        string MetadataFile { get; }
    }

    public interface IGPDataType
    {
        string Name { get; }
    }

    public interface IGPParameter
    {
        string Name { get; }
        string DisplayName { get; }
        IGPDataType DataType { get; }
        esriGPParameterDirection Direction { get; }
        esriGPParameterType ParameterType { get; }
    }

    /// <summary>ProgID esriGeoprocessing.ToolboxWorkspaceFactory.1: opens a folder of toolboxes.</summary>
    public class ToolboxWorkspaceFactory : IWorkspaceFactory
    {
        /// <summary>
        /// hWnd is ignored in this stub; in the library it is the parent window for any dialog the
        /// factory shows.
        /// </summary>
        public IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            if (!Directory.Exists(fileName))
                throw new DirectoryNotFoundException(fileName + " is not a toolbox workspace.");
            return new ToolboxWorkspace(fileName);
        }
    }

    internal class ToolboxWorkspace : IToolboxWorkspace
    {
        private readonly string m_directory;

        public ToolboxWorkspace(string directory)
        {
            m_directory = directory;
        }

        public IGPToolbox OpenToolbox(string name)
        {
            return ToolboxFile.Load(Path.Combine(m_directory, name));
        }
    }

    /// <summary>One .tbx file, read through a stream so that paths with '\' work.</summary>
    internal class ToolboxFile : IGPToolbox
    {
        private readonly XmlElement m_root;

        private ToolboxFile(string fullName, XmlElement root)
        {
            FullName = fullName;
            m_root = root;
        }

        public static ToolboxFile Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            using (Stream stream = File.OpenRead(path))
                doc.Load(stream);
            if (doc.DocumentElement.Name != "toolbox")
                throw new InvalidDataException(path + " is not a toolbox.");
            return new ToolboxFile(path, doc.DocumentElement);
        }

        public string FullName { get; }

        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(FullName); }
        }

        public string Alias
        {
            get { return m_root.GetAttribute("alias"); }
        }

        public IEnumerable<string> ToolNames
        {
            get
            {
                foreach (XmlElement tool in m_root.SelectNodes("tool"))
                    yield return tool.GetAttribute("name");
            }
        }

        public IGPTool OpenTool(string name)
        {
            foreach (XmlElement tool in m_root.SelectNodes("tool"))
                if (tool.GetAttribute("name") == name)
                    return new GPTool(tool);
            throw new ArgumentException("Tool " + name + " is not in " + Name + ".");
        }
    }

    internal class GPTool : IGPTool, IGPFunctionTool, IGPFunction
    {
        private readonly XmlElement m_tool;
        private readonly ArrayClass m_parameters = new ArrayClass();

        /// <summary>Reads every parameter; a parameter that lacks an attribute makes the tool unopenable.</summary>
        public GPTool(XmlElement tool)
        {
            m_tool = tool;
            foreach (XmlElement param in tool.SelectNodes("parameter"))
                m_parameters.Add(new GPParameter(param, tool.GetAttribute("name")));
        }

        public string Description
        {
            get { return m_tool.GetAttribute("description"); }
        }

        public IArray ParameterInfo
        {
            get { return m_parameters; }
        }

        public IGPFunction Function
        {
            get { return this; }
        }

        public string MetadataFile
        {
            get { return m_tool.HasAttribute("metadata") ? m_tool.GetAttribute("metadata") : null; }
        }
    }

    internal class GPParameter : IGPParameter, IGPDataType
    {
        public GPParameter(XmlElement param, string toolName)
        {
            Name = Required(param, "name", toolName);
            DisplayName = Required(param, "displayName", toolName);
            m_dataTypeName = Required(param, "dataType", toolName);
            Direction = (esriGPParameterDirection)Enum.Parse(typeof(esriGPParameterDirection),
                "esriGPParameterDirection" + Required(param, "direction", toolName));
            ParameterType = (esriGPParameterType)Enum.Parse(typeof(esriGPParameterType),
                "esriGPParameterType" + Required(param, "type", toolName));
        }

        private static string Required(XmlElement param, string attribute, string toolName)
        {
            if (!param.HasAttribute(attribute))
                throw new InvalidDataException(string.Format("A parameter of {0} has no {1}.", toolName, attribute));
            return param.GetAttribute(attribute);
        }

        private readonly string m_dataTypeName;

        public string Name { get; }
        public string DisplayName { get; }
        public esriGPParameterDirection Direction { get; }
        public esriGPParameterType ParameterType { get; }

        public IGPDataType DataType
        {
            get { return this; }
        }

        string IGPDataType.Name
        {
            get { return m_dataTypeName; }
        }
    }
}

namespace ESRI.ArcGIS.esriSystem
{
    public interface IArray
    {
        int Count { get; }
        object get_Element(int index);
    }

    /// <summary>
    /// ArrayClass is internal here, unlike the library's public ArrayClass. The IArray here also
    /// lacks the library's Add, Insert and Remove, so only this stub's own code can fill one.
    /// </summary>
    internal class ArrayClass : IArray
    {
        private readonly List<object> m_items = new List<object>();

        public void Add(object item)
        {
            m_items.Add(item);
        }

        public int Count
        {
            get { return m_items.Count; }
        }

        public object get_Element(int index)
        {
            return m_items[index];
        }
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// IWorkspace declares no members in this stub, while the library's interface has members such
    /// as PathName and Type.
    /// </summary>
    public interface IWorkspace
    {
    }

    public interface IWorkspaceFactory
    {
        IWorkspace OpenFromFile(string fileName, int hWnd);
    }
}
