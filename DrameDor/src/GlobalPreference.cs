/*
 * Holds a registry key and a per-product, per-version path under Software where global preferences
 * are kept.
 */
using System.Windows.Forms;
using Microsoft.Win32;

namespace DrameDor
{
    public class GlobalPreference
    {
        string m_strPreferenceFolder = @"Software\" +
            Application.ProductName + "\\" +
            Application.ProductVersion + "\\GlobalPreference";

        bool m_bConversionOK;
        RegistryKey m_regKey;

        // The product part of the path is the app name passed in.
        public GlobalPreference(string strProductName)
        {
            m_strPreferenceFolder = @"Software\" + strProductName + "\\" +
                Application.ProductVersion + "\\GlobalPreference";
            m_regKey = Registry.CurrentUser.CreateSubKey(m_strPreferenceFolder);
        }

        public void Write(string strName, object value)
        {
            m_regKey.SetValue(strName, value);
        }
    }
}
