/*
 * Wraps the kernel32 calls that read and write section and key values in an INI file, with path
 * fields.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace DrameDor
{
    public partial class IniFile
    {
        public string path;
            
        private string INIPath;
        
        /// <summary>
        /// Fills szValue with at most size characters and returns the count copied.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string p, string szSection, string szKey, StringBuilder szValue, int size, string szFile);

        [DllImport("kernel32")]
        private static extern int WritePrivateProfileString(string szSection, string szKey, string szValue, string szFile);     
    }
}
