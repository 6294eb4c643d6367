/*
 * Shows a standard message box owned by a temporary 1x1 topmost form placed at half the virtual
 * screen's width and height, so that the box appears above other windows. The helper form is
 * disposed after the box closes, and the user's choice is returned.
 */
using System.Windows.Forms;
namespace DrameDor
{
    public static class TopMostMessageBox
    {
        public static DialogResult Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Form topMostForm = new Form();
            topMostForm.Size = new System.Drawing.Size(1, 1);
            topMostForm.StartPosition = FormStartPosition.Manual;
            System.Drawing.Rectangle rect = SystemInformation.VirtualScreen;
            topMostForm.Location = new System.Drawing.Point((rect.Right - rect.Left) / 2, (rect.Bottom - rect.Top) / 2);
            topMostForm.Show();
            topMostForm.Focus();
            topMostForm.BringToFront();
            topMostForm.TopMost = true;
            // Passing the topmost form as owner is what raises the box above other windows.
            // Disposing the form afterwards removes the tiny helper window.
            DialogResult result = MessageBox.Show(topMostForm, message, title, buttons, icon);
            topMostForm.Dispose();
            return result;
        }
    }
}
