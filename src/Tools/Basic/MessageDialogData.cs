using System;

namespace Braletor.Galrovio.Tools.Basic
{
    /// <summary>
    /// What a message dialog shows, and the window that owns it.
    /// </summary>
    public class MessageDialogData
    {
        public MessageDialogData(string title, string message, IntPtr owner)
        {
            Title = title;
            Message = message;
            Owner = owner;
        }

        public string ConfirmButtonText { get; set; }

        public string Message { get; }

        public IntPtr Owner { get; }

        public bool ShowCancelButton { get; set; } = true;

        public string Title { get; }
    }
}
