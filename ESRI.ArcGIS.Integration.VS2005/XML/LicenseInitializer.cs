/*
 * Gets an ArcObjects product license with extension licenses and gives them back.
 * InitializeApplication tries each product code in turn through CheckOutLicenses. CheckOutLicenses
 * first checks that the product and every extension are available, then initializes the product
 * and checks the extensions out one by one. Messages from every failed try collect in m_messages
 * for LicenseMessage. ShutdownApplication checks in what was taken and calls Shutdown only after a
 * successful Initialize.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;

namespace LicenseInitializerNamespace
{
    /// <summary>
    /// Initializes the application with the first product license that is available, with all
    /// the requested extensions, and releases them at shutdown.
    /// </summary>
    internal class LicenseInitializer
    {
        /// <summary>
        /// One AoInitialize object serves every product tried and the later shutdown.
        /// </summary>
        private IAoInitialize m_AoInitialize = new AoInitialize();
        private List<string> m_messages = new List<string>();
        /// <summary>
        /// Holds only extensions actually checked out, so ShutdownApplication checks in no more
        /// than was taken.
        /// </summary>
        private List<esriLicenseExtensionCode> m_checkedOutExtensions = new List<esriLicenseExtensionCode>();
        /// <summary>
        /// Set once Initialize succeeds; Shutdown is called only while it is true.
        /// </summary>
        private bool m_initialized = false;

        /// <summary>
        /// Tries the products in order; true when one of them and all the extensions are licensed.
        /// </summary>
        public bool InitializeApplication(esriLicenseProductCode[] productCodes, esriLicenseExtensionCode[] extensionCodes)
        {
            // Messages from an earlier call are dropped; those from every product tried in this
            // call are kept.
            m_messages.Clear();
            foreach (esriLicenseProductCode productCode in productCodes)
            {
                // A product that fails moves on to the next code; with an empty array the result
                // is false and no message is recorded.
                if (CheckOutLicenses(productCode, extensionCodes) == esriLicenseStatus.esriLicenseCheckedOut)
                    return true;
            }
            return false;
        }

        /// <summary>Why the licenses could not be had.</summary>
        public string LicenseMessage()
        {
            // One message per line; the text is empty when no try has failed.
            return string.Join(Environment.NewLine, m_messages.ToArray());
        }

        /// <summary>Checks the extensions in and shuts the license down.</summary>
        public void ShutdownApplication()
        {
            foreach (esriLicenseExtensionCode extensionCode in m_checkedOutExtensions)
                m_AoInitialize.CheckInExtension(extensionCode);
            m_checkedOutExtensions.Clear();
            if (m_initialized)
                m_AoInitialize.Shutdown();
            m_initialized = false;
        }

        private esriLicenseStatus CheckOutLicenses(esriLicenseProductCode productCode, esriLicenseExtensionCode[] extensionCodes)
        {
            // Availability of the product and all extensions is checked before anything is
            // initialized, so a missing extension costs no checkout.
            esriLicenseStatus licenseStatus = m_AoInitialize.IsProductCodeAvailable(productCode);
            if (licenseStatus != esriLicenseStatus.esriLicenseAvailable)
            {
                m_messages.Add(string.Format("Product {0}: {1}", productCode, licenseStatus));
                return licenseStatus;
            }
            foreach (esriLicenseExtensionCode extensionCode in extensionCodes)
            {
                licenseStatus = m_AoInitialize.IsExtensionCodeAvailable(productCode, extensionCode);
                if (licenseStatus != esriLicenseStatus.esriLicenseAvailable)
                {
                    m_messages.Add(string.Format("Extension {0} with product {1}: {2}", extensionCode, productCode, licenseStatus));
                    return licenseStatus;
                }
            }

            // Initialize is the first call that takes a license, and the product it binds is the
            // one the extensions below are checked out for.
            licenseStatus = m_AoInitialize.Initialize(productCode);
            if (licenseStatus != esriLicenseStatus.esriLicenseCheckedOut)
            {
                m_messages.Add(string.Format("Product {0}: {1}", productCode, licenseStatus));
                return licenseStatus;
            }
            m_initialized = true;

            foreach (esriLicenseExtensionCode extensionCode in extensionCodes)
            {
                licenseStatus = m_AoInitialize.CheckOutExtension(extensionCode);
                if (licenseStatus != esriLicenseStatus.esriLicenseCheckedOut)
                {
                    m_messages.Add(string.Format("Extension {0}: {1}", extensionCode, licenseStatus));
                    // A failed extension undoes the product and the extensions already taken, so
                    // the next product is tried with nothing checked out.
                    ShutdownApplication();
                    return licenseStatus;
                }
                m_checkedOutExtensions.Add(extensionCode);
            }
            return esriLicenseStatus.esriLicenseCheckedOut;
        }
    }
}
