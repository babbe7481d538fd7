/*
 * Ties a Xamarin.Forms page to a view model that serves as its binding context. Each time the page
 * appears, it attaches the view model's scan events and listens for property changes, and it
 * detaches both when the page disappears. While the navigation bar is shown, the bar background
 * follows the view model's ToolbarBckgrdColor. The hardware back button runs the view model's
 * backward command.
 */
using System.ComponentModel;
using ZenraDor.ViewModels;
using Xamarin.Forms;

namespace ZenraDor.Pages
{
    public abstract class ViewModelContentPage<TViewModel> 
        : ContentPage where TViewModel : BaseViewModel 
    {
        #region Constructors

        public ViewModelContentPage() : base()
        { }

        /// <summary>
        /// Binds the page to the view model, shows the navigation bar by default and hides the back
        /// button.
        /// </summary>
        public ViewModelContentPage(TViewModel viewModel) : this()
        {
            ViewModel = viewModel;
            this.BindingContext = ViewModel;

            ShowNavigationBar = true;
            NavigationPage.SetHasBackButton(this, false);
        }

        #endregion

        #region Properties

        public TViewModel ViewModel { get; set; }
        public bool ShowNavigationBar { get; set; }

        #endregion

        #region [---Protected Overriden Methods---]

        protected override void OnAppearing()
        {
            base.OnAppearing();

            NavigationPage.SetHasNavigationBar(this, ShowNavigationBar);
            // enable the binding of the scan events to the current ViewModel
            ViewModel.BindScanEvents();

            // This is added on every appearance and removed in OnDisappearing, so the two must
            // stay paired or handlers pile up.
            ViewModel.PropertyChanged += HndlPropertyChangedEvent;

            if (ShowNavigationBar)
            {
                UpdtToolBarBckgrd();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // disable the binding of the scan events
            ViewModel.UnbindScanEvents();

            ViewModel.PropertyChanged -= HndlPropertyChangedEvent;
        }

        /// <summary>
        /// Returning true tells Xamarin.Forms the press was handled, so the command replaces the
        /// default pop; with no command, default back navigation runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            bool eventHandled = false;
            if (ViewModel.NavigateBackwardCmd != null)
            {
                ViewModel.NavigateBackwardCmd.Execute(null);
                eventHandled = true;
            }

            return eventHandled;
        }

        #endregion

        #region Private Methods

        private void UpdtToolBarBckgrd()
        {
            Controls.CustomNavigationPage.SetBarBackground(this, ViewModel.ToolbarBckgrdColor);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Reacts only to ToolbarBckgrdColor changes while the bar is shown.
        /// </summary>
        protected void HndlPropertyChangedEvent(object sender, PropertyChangedEventArgs arg)
        {
            if (sender != null && arg != null)
            {
                if (ShowNavigationBar)
                {
                    if (arg.PropertyName == nameof(ViewModel.ToolbarBckgrdColor))
                    {
                        UpdtToolBarBckgrd();
                    }
                }
            }
        }

        #endregion
    }
}
