using System.Windows.Controls;
using System.Windows.Media;

namespace RvUtils.Controls
{
    /// <summary>
    /// The small edit button of a list row: a pencil glyph, with "Edit" as its tool tip.
    /// </summary>
    public class DualImageButton : Button
    {
        public DualImageButton()
        {
            Content = "\u270E";
            FontFamily = new FontFamily("Segoe UI Symbol");
            ToolTip = "Edit";
        }
    }
}
