/*
 * Holds an alert's title, body text and icon style.
 */
using System.Windows.Forms;

namespace DrameDor
{
    public class NSAlert
    {
        public string ContentText;

        public string TitleText;

        public MessageBoxIcon AlertStyle;     // info or warning
    }
}
