using System;

namespace ESRI.ArcGIS.Integration.VS2005
{
    /// <summary>
    /// The package's command set GUID; the command table (ArcGISIntegration.vsct) uses the same one.
    /// </summary>
    static class GuidList
    {
        public const string guidArcGISIntegrationCmdSetString = "3c7c5a4e-8a0c-4f2b-9d41-6b8f2c1e7a53";

        public static readonly Guid guidArcGISIntegrationCmdSet = new Guid(guidArcGISIntegrationCmdSetString);
    }
}
