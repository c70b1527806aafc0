' Checks out the first product license from the caller's ordered list for which every requested
' extension is also available, all through one AoInitialize object. InitializeApplication tries
' each product through CheckOutLicenses, which records each failure for LicenseMessage. The fields
' keep what was actually checked out, so ShutdownApplication releases just that.
Imports System
Imports System.Collections.Generic
Imports ESRI.ArcGIS.esriSystem

''' <summary>
''' Initializes the application with the first product license that is available, with all
''' the requested extensions, and releases them at shutdown.
''' </summary>
Friend Class LicenseInitializer
    ''' <summary>
    ''' One AoInitialize object serves every product tried and the final shutdown.
    ''' </summary>
    Private m_AoInitialize As IAoInitialize = New AoInitialize()
    Private m_messages As New List(Of String)
    Private m_checkedOutExtensions As New List(Of esriLicenseExtensionCode)
    Private m_initialized As Boolean = False

    ''' <summary>
    ''' Tries the products in order; True when one of them and all the extensions are licensed.
    ''' </summary>
    Public Function InitializeApplication(ByVal productCodes() As esriLicenseProductCode, ByVal extensionCodes() As esriLicenseExtensionCode) As Boolean
        ' Only messages from earlier calls are cleared. Failures of earlier products stay in the
        ' list even when a later product succeeds, so a True result can still come with messages.
        m_messages.Clear()
        For Each productCode As esriLicenseProductCode In productCodes
            If CheckOutLicenses(productCode, extensionCodes) = esriLicenseStatus.esriLicenseCheckedOut Then
                Return True
            End If
        Next
        ' An empty product list returns False and leaves no message.
        Return False
    End Function

    ''' <summary>Why the licenses could not be had.</summary>
    Public Function LicenseMessage() As String
        Return String.Join(Environment.NewLine, m_messages.ToArray())
    End Function

    ''' <summary>Checks the extensions in and shuts the license down.</summary>
    Public Sub ShutdownApplication()
        For Each extensionCode As esriLicenseExtensionCode In m_checkedOutExtensions
            m_AoInitialize.CheckInExtension(extensionCode)
        Next
        m_checkedOutExtensions.Clear()
        ' Shutdown runs only after Initialize succeeded, so a call with no checkout does nothing.
        If m_initialized Then
            m_AoInitialize.Shutdown()
        End If
        m_initialized = False
    End Sub

    Private Function CheckOutLicenses(ByVal productCode As esriLicenseProductCode, ByVal extensionCodes() As esriLicenseExtensionCode) As esriLicenseStatus
        ' The product and every extension are checked for availability before Initialize. A
        ' missing one then returns with nothing to release, and the caller can try the next
        ' product.
        Dim licenseStatus As esriLicenseStatus = m_AoInitialize.IsProductCodeAvailable(productCode)
        If licenseStatus <> esriLicenseStatus.esriLicenseAvailable Then
            m_messages.Add(String.Format("Product {0}: {1}", productCode, licenseStatus))
            Return licenseStatus
        End If
        For Each extensionCode As esriLicenseExtensionCode In extensionCodes
            licenseStatus = m_AoInitialize.IsExtensionCodeAvailable(productCode, extensionCode)
            If licenseStatus <> esriLicenseStatus.esriLicenseAvailable Then
                m_messages.Add(String.Format("Extension {0} with product {1}: {2}", extensionCode, productCode, licenseStatus))
                Return licenseStatus
            End If
        Next

        licenseStatus = m_AoInitialize.Initialize(productCode)
        If licenseStatus <> esriLicenseStatus.esriLicenseCheckedOut Then
            m_messages.Add(String.Format("Product {0}: {1}", productCode, licenseStatus))
            Return licenseStatus
        End If
        m_initialized = True

        For Each extensionCode As esriLicenseExtensionCode In extensionCodes
            licenseStatus = m_AoInitialize.CheckOutExtension(extensionCode)
            If licenseStatus <> esriLicenseStatus.esriLicenseCheckedOut Then
                m_messages.Add(String.Format("Extension {0}: {1}", extensionCode, licenseStatus))
                ' Releases the extensions already checked out and the product, so the next product
                ' starts clean. m_checkedOutExtensions is empty afterward.
                ShutdownApplication()
                Return licenseStatus
            End If
            m_checkedOutExtensions.Add(extensionCode)
        Next
        Return esriLicenseStatus.esriLicenseCheckedOut
    End Function
End Class
