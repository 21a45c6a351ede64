/*
 * Marks a button whose action needs administrator rights. Without the Windows shield icon the
 * button gets the system's shield image beside its text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GupGui
{
    public static class Security
    {
        public static void AddShieldToButton(Button button)
        {
            button.Image = new Bitmap(SystemIcons.Shield.ToBitmap(), 16, 16);
            button.ImageAlign = ContentAlignment.MiddleLeft;
            button.TextImageRelation = TextImageRelation.ImageBeforeText;
        }
    }
}
