using System;
using System.Threading.Tasks;

using Xamarin.Forms;

using ZenraDor.Services;
using ZenraDor.ViewModels.PopupViewModel;

namespace ZenraDor.Pages.Controls
{
    /// <summary>
    /// Page affichée en popup par-dessus l'écran courant (voir PopupNavigation).
    /// Tant qu'elle est affichée, son view model reçoit les lectures du scanner.
    /// </summary>
    public class CustomPopup : ContentPage
    {
        #region Bindable properties

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(CustomPopup), true);

        #endregion

        #region Attributes

        /// <summary>
        /// Donne la réponse attendue quand la popup est fermée sans réponse (bouton retour)
        /// </summary>
        private Action actionFermetureSansReponse;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves BindingContext unset, so no scan events are bound for this popup.
        /// </summary>
        public CustomPopup()
        {
        }

        public CustomPopup(BasePopupVM popupVM)
        {
            BindingContext = popupVM;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Indique si un appui en dehors de la popup la ferme
        /// </summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get { return (bool)GetValue(CloseWhenBackgroundIsClickedProperty); }
            set { SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        }

        /// <summary>
        /// Fermeture en cours, null sinon
        /// </summary>
        public Task DisappearingTransactionTask { get; internal set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Affiche une popup d'identification et attend la réponse
        /// </summary>
        /// <typeparam name="TPopup">La popup à afficher, construite avec le view model</typeparam>
        /// <param name="popupVM">Le view model de la popup</param>
        /// <returns>(validé, identifiant, mot de passe) ; non validé si la popup est fermée sans réponse</returns>
        public static async Task<(bool, string, string)> LoginPopupAsync<TPopup>(LoginPopupVM popupVM) where TPopup : CustomPopup
        {
            // RunContinuationsAsynchronously keeps the awaiting caller from running inside the
            // code that sets the result, such as OnDisappearing.
            TaskCompletionSource<(bool, string, string)> tcsReponse = new TaskCompletionSource<(bool, string, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
            popupVM.SetLoginTaskCompletion(tcsReponse);

            // TPopup needs a public constructor taking the view model, or Activator throws
            // MissingMethodException.
            TPopup popup = (TPopup)Activator.CreateInstance(typeof(TPopup), popupVM);
            // TrySetResult leaves an answer already given by the view model untouched; only a
            // close without one yields (false, empty, empty).
            popup.actionFermetureSansReponse = () => tcsReponse.TrySetResult((false, string.Empty, string.Empty));

            // This await covers only the push; the answer comes from the completion source.
            await PopupNavigation.Instance.PushAsync(popup, true);

            return await tcsReponse.Task;
        }

        /// <summary>
        /// Affiche une popup de confirmation et attend la réponse
        /// </summary>
        /// <typeparam name="TPopup">La popup à afficher, construite avec le view model</typeparam>
        /// <param name="popupVM">Le view model de la popup</param>
        /// <returns>Vrai si confirmé ; faux si abandonné ou fermé sans réponse</returns>
        public static async Task<bool> ConfirmPopupAsync<TPopup>(BaseConfirmPopupVM popupVM) where TPopup : CustomPopup
        {
            TaskCompletionSource<bool> tcsReponse = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            popupVM.SetTaskCompletion(tcsReponse);

            TPopup popup = (TPopup)Activator.CreateInstance(typeof(TPopup), popupVM);
            // Same rule: a close without an answer yields false unless the view model answered
            // first.
            popup.actionFermetureSansReponse = () => tcsReponse.TrySetResult(false);

            await PopupNavigation.Instance.PushAsync(popup, true);

            return await tcsReponse.Task;
        }

        #endregion

        #region Protected overriden methods

        protected override void OnAppearing()
        {
            // Scanner reads go to the popup's view model only while it is shown.
            base.OnAppearing();

            (BindingContext as BasePopupVM)?.BindScanEvents();
        }

        protected override void OnDisappearing()
        {
            // Scan events are released before the fallback answer is given.
            base.OnDisappearing();

            (BindingContext as BasePopupVM)?.UnbindScanEvents();

            // Une réponse déjà donnée n'est pas remplacée
            actionFermetureSansReponse?.Invoke();
        }

        /// <summary>
        /// Le bouton retour ferme la popup
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // false leaves the back button to its default handling, which closes the popup and
            // triggers OnDisappearing.
            return false;
        }

        #endregion
    }
}
