/*
 * Holds the package's command IDs as unsigned integer constants; the private constructor keeps the
 * class from being instantiated.
 */
namespace ESRI.ArcGIS.Integration.VS2005
{
    class PkgCmdIDList
    {
         public const uint cmdidArcGISRef = 0x101;
         public const uint cmdidCategory = 0x103;
         public const uint cmdidLicense = 0x104;
         public const uint cmdidGPToolbox = 0x106;
         public const uint cmdidUsingDirectives = 0x107;
         public const uint cmdidIdentityImpersonation = 0x108;

         private PkgCmdIDList()
         {
         }
    }
}
