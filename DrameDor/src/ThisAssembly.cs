using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;
//==============================================
namespace DrameDor
{
	// Wrapper class for this assembly
	internal sealed class ThisAssembly
	{
		// These attributes contain informations which you can set
		// from the Project/Properties/Assembly Information menu:
		private static object[] s_oTitleAttributes = null;
		private static object[] s_oDescriptionAttributes = null;
		private static object[] s_oProductAttributes = null;
		private static object[] s_oCopyrightAttributes = null;
		private static object[] s_oCompanyAttributes = null;

		private static string	s_strCodeBase = "";						
		private static string	s_strFileNameWithoutExtension = "";		
		private static Version	s_ThisVersion = null;									
		private static long		s_lVersion = 0;								
		private static string	s_strModuleName = "";												
		//==============================================
		public static string ModuleName  
		{
		    // Reading Instance first ensures the constructor has run and set the name from the
		    // assembly title. A value assigned before that first read is overwritten when the
		    // constructor runs.
		    get 
			{
				// First retrieve the pseudo instance variable to start module
				ThisAssembly oThis = ThisAssembly.Instance;	

				return s_strModuleName; 
			}
		    set 
			{ 
				s_strModuleName = value; 
			}
		}
		//==============================================
		// Private constructor. Initialize all information
		private ThisAssembly()
		{
			try
			{
				// Get assembly attributes
				s_oTitleAttributes			= Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
				s_oDescriptionAttributes	= Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
				s_oProductAttributes		= Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
				s_oCopyrightAttributes		= Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
				s_oCompanyAttributes		= Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);

				// Get the file name and version information for this assembly
				s_strCodeBase					= Assembly.GetExecutingAssembly().CodeBase;
				s_strFileNameWithoutExtension	= Path.GetFileNameWithoutExtension(s_strCodeBase);
				s_ThisVersion					= Assembly.GetExecutingAssembly().GetName().Version;
					
                // AssemblyTitle reads the title array and the file name, so this assignment has to
                // stay after both are filled.
                ModuleName = AssemblyTitle;

				// Compute version as long

				s_lVersion = ((Int64)s_ThisVersion.Major)*100000000 + ((Int64)s_ThisVersion.Minor)*1000000
						+ ((Int64)s_ThisVersion.Build)*100 + ((Int64)s_ThisVersion.Revision);

			}
			catch(Exception)
			{
				// Any failure is reported through Trace.Assert, and the fields not yet assigned
				// keep their defaults.
				Trace.Assert(false);
			}
		}
		//==============================================
		public static string AssemblyTitle
		{
			get 
			{
				// Falls back to the code base file name without its extension when there is no
				// title attribute or the title is an empty string.
				if (s_oTitleAttributes.Length > 0) 
				{
					AssemblyTitleAttribute oTitleAttribute = (AssemblyTitleAttribute)s_oTitleAttributes[0];
					if (oTitleAttribute.Title != "")
						return oTitleAttribute.Title;
				}
				return s_strFileNameWithoutExtension;
			}
		}
		//==============================================================
		public static string Version
		{
			get 
			{
				return s_ThisVersion.ToString();
			}
		}
		//==============================================
		public static string Description
		{
			get 
			{
				if (s_oDescriptionAttributes.Length == 0)
					return "";
				return ((AssemblyDescriptionAttribute)s_oDescriptionAttributes[0]).Description;
			}
		}
		//==============================================
		public static string Product
		{
			get 
			{
				if (s_oProductAttributes.Length == 0)
					return "";
				return ((AssemblyProductAttribute)s_oProductAttributes[0]).Product;
			}
		}
		//==============================================
		public static string Copyright
		{
			get 
			{
				if (s_oCopyrightAttributes.Length == 0)
					return "";
				return ((AssemblyCopyrightAttribute)s_oCopyrightAttributes[0]).Copyright;
			}
		}
		//==============================================
		public static string Company
		{
			get 
			{
				if (s_oCompanyAttributes.Length == 0)
					return "";
				return ((AssemblyCompanyAttribute)s_oCompanyAttributes[0]).Company;
			}
		}

		//==============================================
		// Arcane code to create a thread safe singleton class in C#


		// Singleton attribute. Call this only after we are sure we need it.
		private static volatile ThisAssembly _Instance;

		private static object syncRoot = new Object();

		public static ThisAssembly Instance
		{
			get 
			{
				// Double-checked locking: the outer test skips the lock once the instance exists,
				// and the inner test under the lock stops two threads from both constructing it.
				// Marking the field volatile stops other threads from reading a stale reference.
				if (_Instance == null) 
				{
					lock (syncRoot) 
					{
						if (_Instance == null) 
							_Instance = new ThisAssembly();
					}
				}
				return _Instance;
			}
		}

	}	// End of Class
}
