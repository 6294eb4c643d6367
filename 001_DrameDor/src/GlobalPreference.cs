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
    }
}
