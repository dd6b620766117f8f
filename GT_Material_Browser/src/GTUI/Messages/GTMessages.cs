namespace GTUI.Messages
{
    /// <summary>
    /// Sent after the language changed, so translated texts are read again.
    /// </summary>
    public class GTLangChangedMessage
    {
    }

    /// <summary>
    /// Asks the main window to close.
    /// </summary>
    public class GTShutdownMessage
    {
    }

    /// <summary>
    /// Sent while the main window closes, so the pages can save their settings.
    /// </summary>
    public class GTPreShutdownMessage
    {
    }

    /// <summary>
    /// Asks the material grid to scroll to an item.
    /// </summary>
    public class GTScrollDatagridMessage
    {
        public GTScrollDatagridMessage(object itemToShow)
        {
            ItemToShow = itemToShow;
        }

        public object ItemToShow { get; }
    }
}
