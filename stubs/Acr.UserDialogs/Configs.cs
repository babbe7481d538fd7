// Stand-in for Acr.UserDialogs (not available here): the dialog configurations and results, with the
// default of Acr.UserDialogs the app relies on (an alert's OK text).
using System;

namespace Acr.UserDialogs
{
    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// OkText and CancelText start as null here, unlike Acr.UserDialogs, whose ConfirmConfig
        /// starts them as "Ok" and "Cancel".
        /// </summary>
        public string OkText { get; set; }
        public string CancelText { get; set; }

        /// <summary>
        /// Called on the main thread with the answer (true: OK).
        /// </summary>
        public Action<bool> OnAction { get; set; }

        public ConfirmConfig SetMessage(string message)
        {
            Message = message;
            return this;
        }

        public ConfirmConfig SetOkText(string text)
        {
            OkText = text;
            return this;
        }

        public ConfirmConfig SetCancelText(string text)
        {
            CancelText = text;
            return this;
        }
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Placeholder { get; set; }
        public string Text { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public InputType InputType { get; set; }
    }

    public class LoginConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public string LoginPlaceholder { get; set; }
        public string PasswordPlaceholder { get; set; }
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public TimeSpan Duration { get; set; }
        public System.Drawing.Color? BackgroundColor { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; private set; }
        public string Text { get; private set; }
    }

    public class LoginResult
    {
        public LoginResult(bool ok, string login, string password)
        {
            Ok = ok;
            LoginText = login;
            Password = password;
        }

        public bool Ok { get; private set; }
        public string LoginText { get; private set; }
        public string Password { get; private set; }
    }

    public enum InputType
    {
        Default,
        Name,
        Number
    }

    /// <summary>
    /// MaskType has no values in this stub, unlike Acr.UserDialogs, which defines several mask
    /// kinds.
    /// </summary>
    public enum MaskType
    {
    }
}
