// Stand-in for the GIS install's Geoprocessor assembly (see README: stubs/). Only the members that
// GPAssemblyBuilderLib and the code it generates call.
using System.Collections.Generic;
using ESRI.ArcGIS.Geoprocessing;

namespace ESRI.ArcGIS.Geoprocessor
{
    /// <summary>What every generated tool class implements.</summary>
    public interface IGPProcess
    {
        string ToolboxDirectory { get; }
        string ToolboxName { get; }
        string ToolName { get; }
        string Alias { get; }
        object[] ParameterInfo { get; }
    }

    public class Geoprocessor
    {
        private readonly IGeoProcessor m_gp;

        static Geoprocessor()
        {
            ProgIDRegistry.Install();
        }

        public Geoprocessor()
        {
            m_gp = new GeoProcessor();
        }

        /// <summary>The geoprocessor is created inside the server context.</summary>
        public Geoprocessor(ESRI.ArcGIS.Server.IServerContext context)
        {
            m_gp = (IGeoProcessor)context.CreateObject("esriGeoprocessing.GeoProcessor");
        }

        public IGeoProcessor IGeoProcessor
        {
            get { return m_gp; }
        }
    }
}

namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGpEnumList
    {
        /// <summary>The next entry, or "" at the end.</summary>
        string Next();
    }

    public interface IGeoProcessor
    {
        void AddToolbox(string toolbox);
        IGpEnumList ListToolboxes(string wildcard);
        IGpEnumList ListTools(string wildcard);
    }

    /// <summary>Keeps the toolboxes added to it and lists them and their tools.</summary>
    public class GeoProcessor : IGeoProcessor
    {
        private readonly List<ToolboxFile> m_toolboxes = new List<ToolboxFile>();

        public void AddToolbox(string toolbox)
        {
            string fullName = System.IO.Path.GetFullPath(toolbox);
            if (m_toolboxes.Exists(t => t.FullName == fullName))
                return;
            m_toolboxes.Add(ToolboxFile.Load(fullName));
        }

        public IGpEnumList ListToolboxes(string wildcard)
        {
            List<string> names = new List<string>();
            foreach (ToolboxFile tbx in m_toolboxes)
                names.Add(tbx.Alias.Length > 0 ? tbx.Name + "(" + tbx.Alias + ")" : tbx.Name);
            return new GpEnumList(names, wildcard);
        }

        public IGpEnumList ListTools(string wildcard)
        {
            List<string> names = new List<string>();
            foreach (ToolboxFile tbx in m_toolboxes)
                foreach (string tool in tbx.ToolNames)
                    names.Add(tbx.Alias.Length > 0 ? tool + "_" + tbx.Alias : tool);
            return new GpEnumList(names, wildcard);
        }
    }

    internal class GpEnumList : IGpEnumList
    {
        private readonly List<string> m_items = new List<string>();
        private int m_next;

        /// <summary>Keeps the names that match the wildcard ('*' any text); null or "" keeps all.</summary>
        public GpEnumList(IEnumerable<string> names, string wildcard)
        {
            System.Text.RegularExpressions.Regex re = null;
            if (!string.IsNullOrEmpty(wildcard))
                re = new System.Text.RegularExpressions.Regex("^" + System.Text.RegularExpressions.Regex.Escape(wildcard).Replace("\\*", ".*") + "$",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            foreach (string name in names)
                if (re == null || re.IsMatch(name))
                    m_items.Add(name);
        }

        public string Next()
        {
            return m_next < m_items.Count ? m_items[m_next++] : "";
        }
    }
}
