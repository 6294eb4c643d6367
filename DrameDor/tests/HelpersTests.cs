/*
 * NUnit checks for the static Helpers routines and the top-most message box: string encoding and
 * padding, character rules, network and administrator probes, and a dialog answered by a timer so
 * the test does not block.
 */
using System.Collections;
using System.Windows.Forms;
using DrameDor;
using NUnit.Framework;

namespace DrameDor.Tests
{
    [TestFixture]
    public class HelpersTests
    {
        [Test]
        public void EncodeShiftsAndPadsDecodeRestores()
        {
            string strEncoded = "", strDecoded = "";
            // Each character moves up by one ('A' to 'B', 'B' to 'C'), and the result is padded
            // with NUL characters to the buffer length of 4. Decode reverses the shift with the
            // same padding.
            Assert.AreEqual("BC\0\0", Helpers.Encode("AB", ref strEncoded, 4));
            Assert.AreEqual("AB\0\0", Helpers.Decode("BC", ref strDecoded, 4));
            // Five characters do not fit a buffer of 4, so Encode throws rather than truncating.
            Assert.Throws<System.IndexOutOfRangeException>(() => Helpers.Encode("ABCDE", ref strEncoded, 4));
        }

        [Test]
        public void StringRules()
        {
            Assert.IsTrue(Helpers.IsAlphaNumeric("Abc123"));
            Assert.IsFalse(Helpers.IsAlphaNumeric("ABC-123"));
            Assert.AreEqual("cba", Helpers.Reverse("abc"));
            // Reverse is also reachable through Licensor, and it passes null through unchanged.
            Assert.IsNull(Licensor.Reverse(null));
        }

        [Test]
        public void IsConnectedToInternetIsFalseWithoutNetwork()
        {
            // Assumes the test host has no network, so the probe must answer false.
            Assert.IsFalse(Helpers.IsConnectedToInternet());
        }

        [Test]
        public void IsRunningAsAdministratorReportsWhyNot()
        {
            // A fresh list lets the count show whether IsRunningAsAdministrator logged exactly one
            // reason for a false answer, or none when it returns true.
            Helpers.LastErrorDescriptions = new ArrayList();
            bool bAdmin = Helpers.IsRunningAsAdministrator();
            Assert.AreEqual(bAdmin ? 0 : 1, Helpers.LastErrorDescriptions.Count);
        }

        [Test]
        public void TopMostMessageBoxReturnsButtonPressed()
        {
            // Show blocks the calling thread, so a WinForms timer on the same message loop presses
            // the button while the dialog is open.
            Timer timer = new Timer { Interval = 500 };
            timer.Tick += (sender, args) =>
            {
                // The '&' mnemonic marker is stripped because button captions may carry it.
                foreach (Form form in Application.OpenForms)
                    foreach (Control control in form.Controls)
                        if (control is Button && control.Text.Replace("&", "") == "No")
                        {
                            timer.Stop();
                            ((Button)control).PerformClick();
                            return;
                        }
            };
            timer.Start();
            Assert.AreEqual(DialogResult.No, TopMostMessageBox.Show("Licence?", "DrameDor", MessageBoxButtons.YesNo, MessageBoxIcon.Question));
        }
    }
}
