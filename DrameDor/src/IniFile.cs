using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System;

//==============================================================
namespace DrameDor
{
    /// <summary>
    /// Thin wrapper over the Win32 private profile API. path always holds the full file name that
    /// is read and written.
    /// </summary>
    public partial class IniFile
    {
        //=========================================

        private string m_strBasename = "MYAPP.INI";
        /// <summary>
        /// Only the constructors read Basename. Changing it later does not change path.
        /// </summary>
        public string Basename {
            get {
                return this.m_strBasename;
            }
            set {
                this.m_strBasename = value;
            }
        }

        //==============================================
        // Constructors
        public IniFile()
        {
            // The default file sits next to the executable. It is written there only if that
            // folder allows writing.
            path = Path.GetDirectoryName(Application.ExecutablePath);
            path = path + @"\" + Basename;
        }

        public IniFile(string INIFile)
        {
            path = Path.GetDirectoryName(Application.ExecutablePath);
            path = path + @"\" + INIFile;
        }

        public IniFile(System.ComponentModel.IContainer container)
        {
            path = Path.GetDirectoryName(Application.ExecutablePath);
            path = path + @"\" + Basename;
        }
        //==============================================
        public void Init(string INIFile)
        {
            path = Path.GetDirectoryName(Application.ExecutablePath);
            path = path + @"\" + INIFile;
        }
        //==============================================
        public void SetFullPathname(string strFullPathname)
        {
            // Use this when the file lives somewhere other than the executable's folder. The path
            // is taken as given.
            path = strFullPathname;
        }
        //==============================================
        public bool IniWriteValue(string Section, string Key, string Value)
        {
            // Nonzero means success. The API creates the file, and the section, when they are
            // missing.
            var returnValue = WritePrivateProfileString(Section, Key, Value, path);

            if (returnValue > 0)
                return true;
            else
                return false;
        }
        //==============================================
        public string IniReadValue(string Section, string Key)
        {
            // A missing file returns "" without calling the API.
            if( File.Exists( path ) == false )
                return string.Empty;

            // The buffer holds 254 characters plus the terminator, so longer values come back cut
            // short. A missing section or key returns "".
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", temp, 255, path);
            return temp.ToString();
        }

        //==============================================

    }
}
