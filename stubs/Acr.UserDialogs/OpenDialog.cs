// Stand-in for Acr.UserDialogs (not available here): a dialog open on the device, waiting for the user's
// answer (see UserDialogsImpl.cs for the device-facing API).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Acr.UserDialogs
{
    public enum DialogKind
    {
        Alert,
        Confirm,
        Prompt,
        ActionSheet,
        Login
    }

    /// <summary>
    /// The user's answer to a dialog.
    /// </summary>
    public struct DialogAnswer
    {
        public bool Ok;
        public string Text;
        public string Password;
    }

    /// <summary>
    /// An open dialog; disposing it closes it without an answer.
    /// </summary>
    public class OpenDialog : IDisposable
    {
        #region Fields
        readonly UserDialogsImpl owner;
        readonly Action<DialogAnswer> onAnswer;
        int iClosed;
        #endregion

        #region Constructor
        internal OpenDialog(UserDialogsImpl owner, DialogKind kind, string title, string message, string okText, string cancelText, Action<DialogAnswer> onAnswer)
        {
            this.owner = owner;
            this.onAnswer = onAnswer;
            Kind = kind;
            Title = title;
            Message = message;
            OkText = okText;
            CancelText = cancelText;
        }
        #endregion

        #region Properties
        public DialogKind Kind { get; private set; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string OkText { get; private set; }
        public string CancelText { get; private set; }
        public string DestructiveText { get; internal set; }
        public IReadOnlyList<string> Choices { get; internal set; } = new string[0];
        public string Placeholder { get; internal set; }
        public string PasswordPlaceholder { get; internal set; }
        public string Text { get; internal set; }
        public InputType InputType { get; internal set; }
        #endregion

        #region Answers
        /// <summary>
        /// OK of an alert or a confirm; OK of a prompt with its text unchanged.
        /// </summary>
        public void Ok()
        {
            Expect(DialogKind.Alert, DialogKind.Confirm, DialogKind.Prompt);
            Answer(new DialogAnswer { Ok = true, Text = Text });
        }

        /// <summary>
        /// OK of a prompt with the text typed.
        /// </summary>
        public void Ok(string text)
        {
            Expect(DialogKind.Prompt);
            Answer(new DialogAnswer { Ok = true, Text = text });
        }

        /// <summary>
        /// OK of a login with the login and password typed.
        /// </summary>
        public void Ok(string login, string password)
        {
            Expect(DialogKind.Login);
            Answer(new DialogAnswer { Ok = true, Text = login, Password = password });
        }

        /// <summary>
        /// Cancel button (an action sheet answers its cancel text).
        /// </summary>
        public void Cancel()
        {
            Expect(DialogKind.Confirm, DialogKind.Prompt, DialogKind.Login, DialogKind.ActionSheet);
            Answer(new DialogAnswer { Ok = false, Text = Kind == DialogKind.ActionSheet ? CancelText : null });
        }

        /// <summary>
        /// A button of an action sheet: a choice, the destructive or the cancel button.
        /// </summary>
        public void Choose(string button)
        {
            Expect(DialogKind.ActionSheet);
            if (!Choices.Contains(button) && button != DestructiveText && button != CancelText)
                throw new ArgumentException("'" + button + "' is not a button of this action sheet", nameof(button));
            Answer(new DialogAnswer { Ok = button != CancelText, Text = button });
        }

        public void Dispose()
        {
            TryClose();
        }
        #endregion

        #region Internals
        void Expect(params DialogKind[] kinds)
        {
            if (!kinds.Contains(Kind))
                throw new InvalidOperationException("This answer does not fit a dialog of kind " + Kind);
        }

        void Answer(DialogAnswer answer)
        {
            if (!TryClose())
                throw new InvalidOperationException("The dialog is already closed");
            onAnswer(answer);
        }

        /// <summary>
        /// Closes the dialog once; false when it was already closed.
        /// </summary>
        internal bool TryClose()
        {
            if (Interlocked.Exchange(ref iClosed, 1) == 1)
                return false;
            owner.Remove(this);
            return true;
        }
        #endregion
    }

    /// <summary>
    /// A toast shown on the device.
    /// </summary>
    public class ShownToast
    {
        public ShownToast(string text, System.Drawing.Color? backgroundColor, TimeSpan duration, DateTime shownAt)
        {
            Text = text;
            BackgroundColor = backgroundColor;
            Duration = duration;
            ShownAt = shownAt;
        }

        public string Text { get; private set; }
        public System.Drawing.Color? BackgroundColor { get; private set; }
        public TimeSpan Duration { get; private set; }
        public DateTime ShownAt { get; private set; }
    }
}
