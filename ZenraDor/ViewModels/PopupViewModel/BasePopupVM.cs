/*
 * Root of the popup view models: raises PropertyChanged for bindings, closes the top popup through
 * ClosePopUpCmd and routes scanner input to ScanReadingCommand. BindScanEvents subscribes this
 * instance to the "PhysicalKeyboard" string message and UnbindScanEvents removes that
 * subscription, so the two calls are meant to be paired around the time the popup is shown.
 */
using Acr.UserDialogs;
using ZenraDor.Services;
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenraDor.ViewModels.PopupViewModel
{
    public class BasePopupVM : INotifyPropertyChanged
    {
        public BasePopupVM()
        {
            ClosePopUpCmd = new Command(() =>
            {
                PopupNavigation.Instance.PopAsync(true);
            });
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Properties

        public ICommand ClosePopUpCmd { get; set; }
        public ICommand ScanReadingCommand { get; set; }

        #endregion

        #region Methods

        public void BindScanEvents()
        {
            MessagingCenter.Subscribe<string>(this, "PhysicalKeyboard", (readingStr) =>
            {
                // A reading runs ScanReadingCommand only when one is set and its CanExecute
                // accepts the string; other readings are dropped.
                if (ScanReadingCommand != null && ScanReadingCommand.CanExecute(readingStr))
                {
                    ScanReadingCommand.Execute(readingStr);
                    readingStr = string.Empty;
                }
            });
        }

        public void UnbindScanEvents()
        {
            MessagingCenter.Unsubscribe<string>(this, "PhysicalKeyboard");
        }

        #endregion
    }
}
