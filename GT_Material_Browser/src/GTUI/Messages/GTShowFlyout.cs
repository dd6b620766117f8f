namespace GTUI.Messages
{
    /// <summary>
    /// Asks the main window to show or hide a control in its flyout area.
    /// </summary>
    public class GTShowFlyout
    {
        public enum GTFlyoutPosition
        {
            Top
        }

        public GTShowFlyout(GTFlyoutPosition position, bool show, object content, string header = null, bool modal = false)
        {
            Position = position;
            Show = show;
            Content = content;
            Header = header;
            Modal = modal;
        }

        public object Content { get; }

        public string Header { get; }

        /// <summary>
        /// A modal flyout keeps the rest of the window from input while it is shown.
        /// </summary>
        public bool Modal { get; }

        public GTFlyoutPosition Position { get; }

        public bool Show { get; }
    }
}
