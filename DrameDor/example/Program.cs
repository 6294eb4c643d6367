/*
 * The calling app's part of DrameDor: set up the licence files for one app, make and check its
 * keys, ask the licence server, then show the licence answer.
 */
using System;
using System.Windows.Forms;
using DrameDor;

namespace DrameDorExample
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Each of the three arguments must be present and non-empty; if any is missing or
            // empty, the usage line is printed and the program exits with code 1 before Licensor
            // is touched.
            if (args.Length < 3 || args[0] == "" || args[1] == "" || args[2] == "")
            {
                Console.WriteLine("Usage: DrameDorExample.exe <app name> <serial number> <licence key prefix>");
                return 1;
            }
            string strWhichApp = args[0];

            // Init receives the app name before any Licensor property or method below is read.
            Licensor.Init(strWhichApp);
            Licensor.WhichApp = strWhichApp;
            Console.WriteLine("Licence folder:      " + Licensor.LicenseFolder);
            Console.WriteLine("Licence file:        " + Licensor.LicenseFilename);
            Console.WriteLine("Product id:          " + Licensor.ProductID);
            Console.WriteLine("Beta key:            " + Licensor.CurrentBetaLicenseKey);
            Console.WriteLine("Requires a key:      " + Licensor.DoesAppRequireLicenseKey);
            // args[1] is passed here as the serial number and args[2] below as the licence key
            // prefix, matching the order in the usage text.
            Console.WriteLine("Licence key:         " + Licensor.ComputeLicenseKey(strWhichApp, args[1]));
            Console.WriteLine("Prefix matches app:  " + Licensor.DoesLicensePrefixMatchWhichApp(args[2], strWhichApp));
            Console.WriteLine("Needs driver:        " + Licensor.DoesAppRequireSiliconLabsDriver(strWhichApp));
            Console.WriteLine("Supports demo mode:  " + Licensor.DoesAppSupportDemoMode(strWhichApp));

            // The result is kept because the final answer needs it together with bMatches.
            bool bLicensed = Licensor.DoesExistValidLicenseKey();
            Console.WriteLine("Valid licence key:   " + bLicensed);
            Console.WriteLine("Local key created:   " + Licensor.CreateLocalLicenseKeyFromMachineGUID(strWhichApp));
            bool bMatches = Licensor.CompareMachineGuidWithStoredLicenseValue(strWhichApp);
            Console.WriteLine("Stored key matches:  " + bMatches);

            Licensor.SetDemoModeLaunchPreference();
            Console.WriteLine("Already running:     " + Licensor.IsAppAlreadyRunning(strWhichApp));
            Console.WriteLine("Licence server:      " + S3Utils.IsAmazonS3Available());

            // The answer is "licensed" only when both checks pass, so a valid key on a machine
            // whose stored value does not match still gives "no licence".
            string strAnswer = bLicensed && bMatches ? "licensed" : "no licence";
            TopMostMessageBox.Show(strWhichApp + ": " + strAnswer, "DrameDor", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return 0;
        }
    }
}
