// Stand-in for Acr.UserDialogs (not available here): the dialogs shown on the device. Nothing answers by itself.
//
// Device-facing API ((UserDialogsImpl)UserDialogs.Instance):
// - IReadOnlyList<OpenDialog> Dialogs: the open dialogs, oldest first (the last one is on top).
//   OpenDialog: Kind (Alert, Confirm, Prompt, ActionSheet, Login), Title, Message, OkText, CancelText,
//   DestructiveText, Choices (action sheet buttons), Placeholder (prompt / login), PasswordPlaceholder, Text
//   (prompt's text), InputType; answered once by Ok() (alert, confirm, prompt with its Text), Ok(string text)
//   (prompt), Ok(string login, string password) (login), Cancel() (confirm, prompt, login, action sheet: the
//   cancel button), Choose(string button) (action sheet: a choice, the destructive or the cancel button).
//   Answering closes the dialog and completes the awaited task; ConfirmConfig.OnAction is posted to the
//   main thread. Any thread may answer (the app may block the main thread on ActionSheetAsync(...).Result).
// - bool IsLoading, string LoadingText: the loading indicator and its text while shown.
// - IReadOnlyList<ShownToast> Toasts: the last toasts, oldest first (Text, BackgroundColor, Duration, ShownAt).
// - event EventHandler Changed: raised after a dialog opens or closes, the loading changes or a toast shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Dialogs over the activity, kept until the user answers them.
    /// </summary>
    public class UserDialogsImpl : IUserDialogs
    {
        #region Constants
        const int iMaxToasts = 20;
        #endregion

        #region Fields
        readonly object oLock = new object();
        readonly List<OpenDialog> lstDialogs = new List<OpenDialog>();
        readonly List<ShownToast> lstToasts = new List<ShownToast>();
        #endregion

        #region Constructor
        public UserDialogsImpl(Activity activity)
        {
            Activity = activity;
        }
        #endregion

        #region Device-facing
        /// <summary>
        /// Raised after any change of what is shown.
        /// </summary>
        public event EventHandler Changed;

        public Activity Activity { get; private set; }

        public IReadOnlyList<OpenDialog> Dialogs
        {
            get { lock (oLock) return lstDialogs.ToList(); }
        }

        public IReadOnlyList<ShownToast> Toasts
        {
            get { lock (oLock) return lstToasts.ToList(); }
        }

        public bool IsLoading { get; private set; }

        public string LoadingText { get; private set; }
        #endregion

        #region Loading
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            lock (oLock)
            {
                IsLoading = true;
                LoadingText = title;
            }
            OnChanged();
        }

        public void HideLoading()
        {
            lock (oLock)
            {
                IsLoading = false;
                LoadingText = null;
            }
            OnChanged();
        }
        #endregion

        #region Alert
        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            return Open(new OpenDialog(this, DialogKind.Alert, title, message, okText ?? new AlertConfig().OkText, null, answer => { }));
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            return AlertAsync(new AlertConfig { Message = message, Title = title, OkText = okText ?? new AlertConfig().OkText }, cancelToken);
        }

        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null)
        {
            return Await<bool>(cancelToken, tcs => new OpenDialog(this, DialogKind.Alert, config.Title, config.Message, config.OkText, null,
                answer => tcs.TrySetResult(true)));
        }
        #endregion

        #region Confirm
        public IDisposable Confirm(ConfirmConfig config)
        {
            return Open(new OpenDialog(this, DialogKind.Confirm, config.Title, config.Message, config.OkText, config.CancelText,
                answer => Xamarin.Forms.Device.BeginInvokeOnMainThread(() => config.OnAction?.Invoke(answer.Ok))));
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            return ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText, CancelText = cancelText }, cancelToken);
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            return Await<bool>(cancelToken, tcs => new OpenDialog(this, DialogKind.Confirm, config.Title, config.Message, config.OkText, config.CancelText,
                answer => tcs.TrySetResult(answer.Ok)));
        }
        #endregion

        #region Prompt
        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null)
        {
            var config = new PromptConfig { Message = message, Title = title, OkText = okText, CancelText = cancelText, Placeholder = placeholder, InputType = inputType };
            return PromptAsync(config, cancelToken);
        }

        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            return Await<PromptResult>(cancelToken, tcs => new OpenDialog(this, DialogKind.Prompt, config.Title, config.Message, config.OkText, config.CancelText,
                answer => tcs.TrySetResult(new PromptResult(answer.Ok, answer.Text)))
            {
                Placeholder = config.Placeholder,
                Text = config.Text,
                InputType = config.InputType
            });
        }
        #endregion

        #region Action sheet
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            return Await<string>(cancelToken, tcs => new OpenDialog(this, DialogKind.ActionSheet, title, null, null, cancel,
                answer => tcs.TrySetResult(answer.Text))
            {
                DestructiveText = destructive,
                Choices = buttons ?? new string[0]
            });
        }
        #endregion

        #region Login
        public Task<LoginResult> LoginAsync(LoginConfig config, CancellationToken? cancelToken = null)
        {
            return Await<LoginResult>(cancelToken, tcs => new OpenDialog(this, DialogKind.Login, config.Title, config.Message, config.OkText, config.CancelText,
                answer => tcs.TrySetResult(new LoginResult(answer.Ok, answer.Text, answer.Password)))
            {
                Placeholder = config.LoginPlaceholder,
                PasswordPlaceholder = config.PasswordPlaceholder
            });
        }
        #endregion

        #region Toast
        public IDisposable Toast(ToastConfig cfg)
        {
            var toast = new ShownToast(cfg.Message, cfg.BackgroundColor, cfg.Duration, DateTime.Now);
            lock (oLock)
            {
                lstToasts.Add(toast);
                if (lstToasts.Count > iMaxToasts)
                    lstToasts.RemoveAt(0);
            }
            OnChanged();
            return new Closer(() =>
            {
                lock (oLock)
                {
                    lstToasts.Remove(toast);
                }
                OnChanged();
            });
        }
        #endregion

        #region Dialog list
        /// <summary>
        /// Opens the dialog made with a task completion, and cancels it with the token.
        /// </summary>
        Task<T> Await<T>(CancellationToken? cancelToken, Func<TaskCompletionSource<T>, OpenDialog> make)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            var dialog = make(tcs);
            Open(dialog);
            cancelToken?.Register(() =>
            {
                if (dialog.TryClose())
                    tcs.TrySetCanceled();
            });
            return tcs.Task;
        }

        OpenDialog Open(OpenDialog dialog)
        {
            lock (oLock)
            {
                lstDialogs.Add(dialog);
            }
            OnChanged();
            return dialog;
        }

        internal void Remove(OpenDialog dialog)
        {
            lock (oLock)
            {
                lstDialogs.Remove(dialog);
            }
            OnChanged();
        }

        void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Nested types
        sealed class Closer : IDisposable
        {
            readonly Action action;

            public Closer(Action action)
            {
                this.action = action;
            }

            public void Dispose()
            {
                action();
            }
        }
        #endregion
    }
}
