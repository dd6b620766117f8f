using System.Windows.Controls;

namespace GTUI.Navigation
{
    /// <summary>
    /// The frame of the main window that shows the pages.
    /// </summary>
    public static class GTNavigation
    {
        public static Frame Frame { get; set; }
    }
}
