/*
 * Holds shared static license settings: the app name and product id, whether a license key is
 * required, beta-key state, reset and no-launch flags, and the LIC folder and file names.
 */
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;

namespace DrameDor
{
    public partial class Licensor
    {
    }
}
