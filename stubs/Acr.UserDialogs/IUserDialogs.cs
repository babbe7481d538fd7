// Stand-in for Acr.UserDialogs (not available here): the dialogs interface, with the members the app calls.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Dialogs, loading indicator and toasts.
    /// </summary>
    public interface IUserDialogs
    {
        /// <summary>
        /// This stub declares only part of the library's IUserDialogs, which also has members such
        /// as Loading, Progress and DatePromptAsync.
        /// </summary>
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();

        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null);

        IDisposable Confirm(ConfirmConfig config);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);

        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);

        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);

        Task<LoginResult> LoginAsync(LoginConfig config, CancellationToken? cancelToken = null);

        IDisposable Toast(ToastConfig cfg);
    }
}
