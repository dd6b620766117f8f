using System;
using GTUI.Const;

namespace GTUI.Messages
{
    /// <summary>
    /// Shows, updates or hides the progress dialog of one <see cref="GTShowMessageConst"/> id. A
    /// progress of -1 leaves the value as it is.
    /// </summary>
    public class GTShowProgressDialogMessage
    {
        private readonly Action _callback;

        public GTShowProgressDialogMessage(GTShowMessageConst id, bool show, string title = null, string detail = null,
            double progress = -1, Action callback = null)
        {
            Id = id;
            Show = show;
            Title = title;
            Detail = detail;
            Progress = progress;
            _callback = callback;
        }

        public string Detail { get; }

        public GTShowMessageConst Id { get; }

        public double Progress { get; }

        public bool Show { get; }

        public string Title { get; }

        public void DoCallback() => _callback?.Invoke();
    }
}
