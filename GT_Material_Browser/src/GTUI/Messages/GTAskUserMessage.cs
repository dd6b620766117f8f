using System;
using GTUI.i18n;
using MahApps.Metro.Controls.Dialogs;

namespace GTUI.Messages
{
    /// <summary>
    /// Asks the main view model to show a message and hand the pressed button to the callback.
    /// Title and message are translated when they are resource keys; any other text stays as it is.
    /// </summary>
    public class GTAskUserMessage
    {
        public GTAskUserMessage(string title, string message, MessageDialogStyle style)
            : this(title, message, style, null)
        {
        }

        public GTAskUserMessage(string title, string message, MessageDialogStyle style, Action<MessageDialogResult> callback)
            : this(title, message, null, null, style, callback)
        {
        }

        public GTAskUserMessage(string titleKey, string messageKey, object titleArgs, object messageArgs, MessageDialogStyle style)
            : this(titleKey, messageKey, titleArgs, messageArgs, style, null)
        {
        }

        /// <summary>
        /// The arguments are one value or an array of values for the {0}, {1}, ... of the texts.
        /// </summary>
        public GTAskUserMessage(string titleKey, string messageKey, object titleArgs, object messageArgs,
            MessageDialogStyle style, Action<MessageDialogResult> callback)
        {
            Title = titleKey.GetTranslation(ToArgs(titleArgs));
            Message = messageKey.GetTranslation(ToArgs(messageArgs));
            ButtonStyle = style;
            Callback = callback;
        }

        public MessageDialogStyle ButtonStyle { get; }

        public Action<MessageDialogResult> Callback { get; }

        public MetroDialogSettings DialogSettings { get; set; }

        public string Message { get; }

        public string Title { get; }

        private static object[] ToArgs(object args) =>
            args as object[] ?? (args == null ? new object[0] : new[] { args });
    }
}
