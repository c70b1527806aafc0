// Stand-in for the remote GIS server (see README: stubs/). It never opens a network connection:
// it accepts this machine's own names, refuses any other the way a failed connection does, and
// its server contexts create the same local objects as COM activation.
using System;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Server;

namespace ESRI.ArcGIS.Server
{
    public interface IServerContext
    {
        object CreateObject(string progID);
        void ReleaseContext();
    }

    public interface IServerObjectManager
    {
        IServerContext CreateServerContext(string configurationName, string typeName);
    }

    internal class LocalServerObjectManager : IServerObjectManager
    {
        public IServerContext CreateServerContext(string configurationName, string typeName)
        {
            return new LocalServerContext();
        }
    }

    internal class LocalServerContext : IServerContext
    {
        public object CreateObject(string progID)
        {
            return ESRI.ArcGIS.Geoprocessing.ProgIDRegistry.Create(progID);
        }

        /// <summary>The local objects hold no server resources: there is nothing to release.</summary>
        public void ReleaseContext()
        {
        }
    }
}

namespace ESRI.ArcGIS.ADF
{
    public class Identity
    {
    }
}

namespace ESRI.ArcGIS.ADF.Connection.AGS
{
    public class AGSServerConnection
    {
        private readonly IServerObjectManager m_som;

        public AGSServerConnection(string host, Identity identity, bool connect)
        {
            if (!IsThisMachine(host))
                throw new System.Net.Sockets.SocketException(10061);
            m_som = new LocalServerObjectManager();
        }

        private static bool IsThisMachine(string host)
        {
            return string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, System.Net.Dns.GetHostName(), StringComparison.OrdinalIgnoreCase);
        }

        public IServerObjectManager ServerObjectManager
        {
            get { return m_som; }
        }
    }
}
