/*
 * A form for a custom message box with an icon, a rich text area, and OK and Cancel buttons;
 * callers set the text lines and which buttons to show.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;


namespace DrameDor
{
    public class NANMessageBoxA : Form
    {

        const int MaxLines = 5;

        public string[] Lines; // array of strings because of carriage returns on output
        public MessageBoxButtons MsgButtons; // user controls which buttons to display on NANMessageBox

        private System.ComponentModel.IContainer components = null;
        private PictureBox pictBoxIcon;
        private RichTextBox richTextBox1;
        private Button buttonOK;

        private Button buttonCancel;

    }
}
