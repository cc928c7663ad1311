/*
 * Opens the Windows certificate viewer dialog for an X509Certificate by calling
 * CryptUIDlgViewCertificate from CryptUI.dll through P/Invoke. ShowProperties fills a managed
 * mirror of the native view structure with the certificate's handle, a title and the start page,
 * and leaves all other fields zero or null. If the native call returns false, the saved Win32
 * error code decides whether the user sees a message box.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using ComponentModel = System.ComponentModel;

namespace Welravo.JalreTec.ManagementConsole.RestApi
{
    class WindowsCertificateProperties
    {
        /// <summary>
        /// Field order and types must match the native structure exactly, because sequential layout
        /// marshals the fields in declaration order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct CRYPTUI_VIEWCERTIFICATE_STRUCT
        {
            public Int32 dwSize;
            public IntPtr hwndParent;
            public Int32 dwFlags;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szTitle;
            public IntPtr pCertContext;
            public IntPtr rgszPurposes;
            public Int32 cPurposes;
            public IntPtr pCryptProviderData;
            public Boolean fpCryptProviderDataTrustedUsage;
            public Int32 idxSigner;
            public Int32 idxCert;
            public Boolean fCounterSigner;
            public Int32 idxCounterSigner;
            public Int32 cStores;
            public IntPtr rghStores;
            public Int32 cPropSheetPages;
            public IntPtr rgPropSheetPages;
            public Int32 nStartPage;
        }

        /// <summary>
        /// SetLastError = true makes the runtime keep the native error code, so
        /// Marshal.GetLastWin32Error can read it after a false return.
        /// </summary>
        [DllImport("CryptUI.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool CryptUIDlgViewCertificate(
            ref CRYPTUI_VIEWCERTIFICATE_STRUCT pCertViewInfo,
            ref bool pfPropertiesChanged);

        public static void ShowProperties(X509Certificate cert)
        {
            CRYPTUI_VIEWCERTIFICATE_STRUCT viewInfo = new CRYPTUI_VIEWCERTIFICATE_STRUCT();
            // The native API reads dwSize to check which structure it was given, so this uses the
            // unmanaged marshaled size rather than a fixed number.
            viewInfo.dwSize = Marshal.SizeOf(viewInfo);
            // Handle is the native certificate context pointer, so cert must not be null or this
            // line throws NullReferenceException.
            viewInfo.pCertContext = cert.Handle;
            viewInfo.szTitle = "Certificate Info";
            viewInfo.nStartPage = 0;
            bool pfPropertiesChanged = false;

            if (!CryptUIDlgViewCertificate(ref viewInfo, ref pfPropertiesChanged))
            {
                int lastWin32Error = Marshal.GetLastWin32Error();

                // Codes 0 and 1223 pass without any message; every other code is shown with its
                // system text from Win32Exception.
                switch (lastWin32Error)
                {
                    case 0:
                    case 1223:
                        break;
                    default:
                        MessageBox.Show("Error occured while opening CryptUI dialog: " + lastWin32Error + " - " + new ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message);
                        break;
                }
            }
        }
    }
}
