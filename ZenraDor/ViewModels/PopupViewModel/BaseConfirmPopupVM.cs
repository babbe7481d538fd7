/*
 * Base for yes/no popups: the opener hands in a TaskCompletionSource through SetTaskCompletion,
 * and the confirm or abandon command resolves it with true or false and then closes the top popup.
 */
using Acr.UserDialogs;
using ZenraDor.Entities.Common;
using ZenraDor.Services;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenraDor.ViewModels.PopupViewModel
{
    public class BaseConfirmPopupVM : BasePopupVM
    {
        protected TaskCompletionSource<bool> CompletionSource;

        public BaseConfirmPopupVM()
        {
            ConfirmCmd = new Command(() =>
            {
                // TrySetResult keeps a second tap from throwing once the task is resolved; with no
                // source set, the popup just closes and nobody receives an answer.
                CompletionSource?.TrySetResult(true);
                PopupNavigation.Instance.PopAsync(true).ConfigureAwait(false);
            });

            AbandonCmd = new Command(() =>
            {
                CompletionSource?.TrySetResult(false);
                PopupNavigation.Instance.PopAsync(true).ConfigureAwait(false);
            });
        }

        #region Properties

        public ICommand ConfirmCmd { get; set; }
        public ICommand AbandonCmd { get; set; }

        #endregion

        #region Methods

        public void SetTaskCompletion(TaskCompletionSource<bool> completionSource)
        {
            CompletionSource = completionSource;
        }

        #endregion
    }
}
