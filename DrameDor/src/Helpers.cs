using System;
using System.Windows.Forms;
using System.Net;
using System.IO;

using Microsoft.Win32;
using System.Security.Principal;
using System.Collections;
using System.Management;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace DrameDor
{
    /// <summary>
    /// Static helpers for connectivity, OS version, window menus, admin checks and machine
    /// identity.
    /// </summary>
    public partial class Helpers
    {
        //==============================================================        
        public static bool IsConnectedToInternet()
        {
            // Returns true only when the GET succeeds and the body is longer than 100 characters.
            // Any exception, including timeouts and HTTP errors, yields false.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://www.espn.com");

                request.Method = "GET";
                request.ContentType = "application/json; charset=utf-8";

                string strHtmlContentRead = "";

                using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    strHtmlContentRead = reader.ReadToEnd();
                }

                // A reply of 100 characters or fewer counts as not connected.
                if (strHtmlContentRead.Length > 100)
                    return true;
            }
            catch (WebException exceptWeb)
            {
                return false;
            }
            catch (Exception exceptNormal)
            {
                return false;
            }

            return false;
        }

        //==============================================================
        public static bool IsThisVista()
        {
            // Major version 6 covers Vista through 8.1. Windows 10 also reports 6.x to processes
            // without a compatibility manifest.
            if (Environment.OSVersion.Version.Major == 6)
                return true;

            return false;
        }

        //===================================================
        /// <summary>
        /// With MF_BYPOSITION, DeleteMenu takes the item's zero-based position, not a command id.
        /// </summary>
        const int MF_BYPOSITION = 0x400;
        //===================================================
        public static bool DeleteControlBox(IntPtr formHandle)
        {
            // bRevert 0 returns the window's own copy of the system menu, so the change affects
            // only this window.
            IntPtr hMenu = GetSystemMenu(formHandle, 0);

            int n = GetMenuItemCount(hMenu);
            // Removes the last item of the system menu. If the menu has no items, the position is
            // -1 and the call fails, giving false.
            int result = DeleteMenu(hMenu, n - 1, MF_BYPOSITION);

            if (result != 0)
                return true;

            return false;

        }

        //===================================================

        //==============================================================

        //===================================================
        // "errors" will be chock full of error descriptions if things didn't work out
        //
        static ArrayList s_listLastErrorDescriptions;
        //===================================================
        public static ArrayList LastErrorDescriptions
        {
            get
            {
                return s_listLastErrorDescriptions;
            }
            set
            {
                s_listLastErrorDescriptions = value;
            }
        }
        //==============================================

        //===================================================
        public static bool IsAlphaNumeric(string strToCheck)
        {
            // True when no character falls outside ASCII letters and digits. An empty string also
            // gives true.
            Regex pattern = new Regex("[^a-zA-Z0-9]");

            return !pattern.IsMatch(strToCheck);
        }
        //===================================================
        public static bool IsRunningAsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);

            if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                // LastErrorDescriptions is never created in this class. The caller must assign a
                // list before this runs.
                LastErrorDescriptions.Add("This application requires Administrative rights. Please login to your machine using an account with Administrative privileges and relaunch the application.\n\n");

                return false;
            }

            return true;
        }

        //===================================================
        public static bool RetrieveMachineGuid(ref string strResult)
        {
            // The hardware UUID is tried first, then the OS serial number. Each query resets
            // strResult to "" before it runs.
            if (GetMachineUuidUsingWMI(ref strResult))
                return true;

            if (GetWindowsSerialNumberUsingWMI(ref strResult))
                return true;

            return false;
        }
        //===================================================
        public static bool RetrieveMachineGuid(ref string strForwardSerialNum, ref string strReverseSerialNum)
        {
            // On success both outputs are set, the second being the first read backwards. On
            // failure the reverse output is left as passed in.
            if (GetMachineUuidUsingWMI(ref strForwardSerialNum))
            {
                strReverseSerialNum = Reverse(strForwardSerialNum);
                return true;
            }

            if (GetWindowsSerialNumberUsingWMI(ref strForwardSerialNum))
            {
                strReverseSerialNum = Reverse(strForwardSerialNum);
                return true;
            }

            return false;
        }
        //===================================================
        public static bool GetMachineGuidFromRegistry(ref string strResult)
        {
            RegistryKey rkPath;

            try
            {
                // When the key exists but MachineGuid is missing, the null value makes Length
                // throw. The catch then turns that into false.
                rkPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography", false);

                if (rkPath != null)
                {
                    strResult = (string)rkPath.GetValue("MachineGuid");
                    if (strResult.Length > 0)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exceptSystem)
            {
                return false;
            }
        }

        //===================================================
        public static bool GetMachineUuidUsingWMI(ref string strResult)
        {
            try
            {
                strResult = "";

                ManagementScope ms = new ManagementScope();
                ObjectQuery oq = new ObjectQuery("SELECT UUID FROM Win32_ComputerSystemProduct");

                ManagementObjectSearcher mos = new ManagementObjectSearcher();
                mos.Scope = ms;
                mos.Query = oq;

                // If WMI returns several rows, the last one wins. A null UUID property throws and
                // yields false.
                foreach (ManagementObject mo in mos.Get())
                {
                    strResult = mo["UUID"].ToString();
                }


            }
            catch (Exception exceptSystem)
            {
                return false;
            }

            if (strResult.Length > 0)
                return true;
            else
                return false;
        }

        //==============================================================
        public static bool GetWindowsSerialNumberUsingWMI(ref string strResult)
        {
            try
            {
                strResult = "";

                ManagementScope ms = new ManagementScope();
                // SerialNumber is a "Windows product key"            
                ObjectQuery oq = new ObjectQuery("SELECT SerialNumber FROM Win32_OperatingSystem");

                ManagementObjectSearcher mos = new ManagementObjectSearcher();
                mos.Scope = ms;
                mos.Query = oq;

                // If WMI returns several rows, the last one wins. A null SerialNumber throws and
                // yields false.
                foreach (ManagementObject mo in mos.Get())
                {
                    strResult = mo["SerialNumber"].ToString();
                }
            }
            catch (Exception exceptSystem)
            {
                return false;
            }

            if (strResult.Length > 0)
                return true;
            else
                return false;
        }

        //===================================================
        public static string Encode(string strSource, ref string strResult, int iMaxLength)
        {
            // Shifts every char up by one into a buffer of iMaxLength chars. The result is always
            // iMaxLength long, padded with '\0': "AB" with 4 gives "BC\0\0". A source longer than
            // iMaxLength throws IndexOutOfRangeException.
            char[] charsToEncode = new char[iMaxLength];

            for (int i = 0; i < strSource.Length; i++)
                charsToEncode[i] = (char)(strSource[i] + 1);

            strResult = new string(charsToEncode);

            return strResult;
        }
        //===================================================
        public static string Decode(string strSource, ref string strResult, int iMaxLength)
        {
            char[] charsToDecode = new char[iMaxLength];

            for (int i = 0; i < strSource.Length; i++)
                charsToDecode[i] = (char)(strSource[i] - 1);

            strResult = new string(charsToDecode);

            return strResult;
        }
        //==============================================================
        public static string Reverse(string s)
        {
            // Reverses UTF-16 code units, so surrogate pairs come out swapped. A null argument
            // throws.
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);

            return new string(charArray);
        }
        //==============================================================
    }
}
