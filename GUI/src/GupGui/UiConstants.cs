/*
 * Colours shared by the option pages and the reading pane: text box highlights for invalid,
 * valid and doubtful input, and the state colours of a crypto result.
 */
using System.Drawing;

namespace GupGui
{
    public static class UiConstants
    {
        public static readonly Color TextBoxHighlightError = Color.FromArgb(255, 200, 200);
        public static readonly Color TextBoxHighlightValid = Color.FromArgb(200, 255, 200);
        public static readonly Color TextBoxHighlightWarning = Color.FromArgb(255, 240, 180);

        public static readonly Color GpgStateColorSuccess = Color.FromArgb(200, 255, 200);
        public static readonly Color GpgStateColorSuccessPartial = Color.FromArgb(230, 255, 200);
        public static readonly Color GpgStateColorWarning = Color.FromArgb(255, 240, 180);
        public static readonly Color GpgStateColorFailed = Color.FromArgb(255, 200, 200);
        public static readonly Color GpgStateColorUnknown = SystemColors.Control;
    }
}
