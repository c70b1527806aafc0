// Stand-in for the GIS install's ESRI.ArcGIS.System assembly (see README: stubs/): the license
// codes and a license initialization that never finds a license, as a license server stand-in.
namespace ESRI.ArcGIS.esriSystem
{
    public enum esriLicenseProductCode
    {
        esriLicenseProductCodeEngine = 10,
        esriLicenseProductCodeArcServer = 30,
        esriLicenseProductCodeArcView = 40,
        esriLicenseProductCodeArcInfo = 60
    }

    public enum esriLicenseExtensionCode
    {
        esriLicenseExtensionCode3DAnalyst = 1,
        esriLicenseExtensionCodeNetwork = 2,
        esriLicenseExtensionCodeSpatialAnalyst = 3
    }

    public enum esriLicenseStatus
    {
        esriLicenseAvailable = 10,
        esriLicenseUnavailable = 30,
        esriLicenseNotInitialized = 60,
        esriLicenseCheckedOut = 70
    }

    public interface IAoInitialize
    {
        esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode);
        esriLicenseStatus IsExtensionCodeAvailable(esriLicenseProductCode productCode, esriLicenseExtensionCode extensionCode);
        esriLicenseStatus Initialize(esriLicenseProductCode productCode);
        esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode extensionCode);
        esriLicenseStatus CheckInExtension(esriLicenseExtensionCode extensionCode);
        void Shutdown();
    }

    /// <summary>No license is ever available here: there is no license server.</summary>
    public class AoInitialize : IAoInitialize
    {
        public esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode)
        {
            return esriLicenseStatus.esriLicenseUnavailable;
        }

        public esriLicenseStatus IsExtensionCodeAvailable(esriLicenseProductCode productCode, esriLicenseExtensionCode extensionCode)
        {
            return esriLicenseStatus.esriLicenseUnavailable;
        }

        /// <summary>
        /// Initialize never succeeds in this stub, whereas the library returns
        /// esriLicenseCheckedOut when the product is initialized.
        /// </summary>
        public esriLicenseStatus Initialize(esriLicenseProductCode productCode)
        {
            return esriLicenseStatus.esriLicenseUnavailable;
        }

        public esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode extensionCode)
        {
            return esriLicenseStatus.esriLicenseUnavailable;
        }

        public esriLicenseStatus CheckInExtension(esriLicenseExtensionCode extensionCode)
        {
            return esriLicenseStatus.esriLicenseNotInitialized;
        }

        public void Shutdown()
        {
        }
    }
}
