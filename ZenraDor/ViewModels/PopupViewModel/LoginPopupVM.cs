/*
 * Login popup that returns a triple of confirmed flag, login and password through its own
 * TaskCompletionSource, set with SetLoginTaskCompletion. The constructor replaces the base confirm
 * and abandon commands, so they resolve LoginCompletionSource and leave the inherited boolean
 * source untouched. A scanned reading, once scan events are bound, is taken as the login and
 * confirms the popup at once with the current password. The other properties are texts and entry
 * values bound by the popup, each raising PropertyChanged only on a real change.
 */
using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Services;
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenraDor.ViewModels.PopupViewModel
{
    public class LoginPopupVM : BaseConfirmPopupVM
    {
        /// <summary>
        /// Resolved with (true, login, password) on confirm or (false, empty, empty) on abandon.
        /// </summary>
        protected TaskCompletionSource<(bool, string, string)> LoginCompletionSource;
        private string title;
        private string msg;
        private string loginPlaceHolder;
        private string pwdPlaceHolder;
        private string txtBtnConfirn;
        private string txtBtnCancel;
        private string entryLogValue;
        private string entryPwdValue;

        public LoginPopupVM()
        {
            //scan command
            ScanReadingCommand = new Command((readingString) => 
            {
                // Writes the field rather than EntryLogValue, so no PropertyChanged is raised and
                // the login entry on screen is not refreshed before the popup closes.
                entryLogValue = readingString.ToString().Trim();
                // ConfirmCmd is read when a scan arrives, so it runs the login version assigned
                // just below, not the one from the base constructor.
                ConfirmCmd.Execute(null);
            });
            ConfirmCmd = new Command(() =>
            {
                // TrySetResult means a repeated confirm, or a confirm after abandon, does not
                // throw; only the first result counts. With no source set the popup still closes.
                LoginCompletionSource?.TrySetResult((true, EntryLogValue, EntryPwdValue));
                PopupNavigation.Instance.PopAsync(true).ConfigureAwait(false);
            });

            AbandonCmd = new Command(() =>
            {
                // On abandon both strings are string.Empty, never null.
                LoginCompletionSource?.TrySetResult((false, string.Empty, string.Empty));
                PopupNavigation.Instance.PopAsync(true).ConfigureAwait(false);
            });
        }

        //Properties

        [DataMember]
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        [DataMember]
        public string Msg
        {
            get
            {
                return msg;
            }
            set
            {
                if (msg != value)
                {
                    msg = value;
                    OnPropertyChanged("Msg");
                }
            }
        }

        [DataMember]
        public string LoginPlaceHolder
        {
            get
            {
                return loginPlaceHolder;
            }
            set
            {
                if (loginPlaceHolder != value)
                {
                    loginPlaceHolder = value;
                    OnPropertyChanged("LoginPlaceHolder");
                }
            }
        }

        [DataMember]
        public string PwdPlaceHolder
        {
            get
            {
                return pwdPlaceHolder;
            }
            set
            {
                if (pwdPlaceHolder != value)
                {
                    pwdPlaceHolder = value;
                    OnPropertyChanged("PwdPlaceHolder");
                }
            }
        }

        [DataMember]
        public string TxtBtnConfirn
        {
            get
            {
                return txtBtnConfirn;
            }
            set
            {
                if (txtBtnConfirn != value)
                {
                    txtBtnConfirn = value;
                    OnPropertyChanged("TxtBtnConfirn");
                }
            }
        }

        [DataMember]
        public string TxtBtnCancel
        {
            get
            {
                return txtBtnCancel;
            }
            set
            {
                if (txtBtnCancel != value)
                {
                    txtBtnCancel = value;
                    OnPropertyChanged("TxtBtnCancel");
                }
            }
        }

        /// <summary>
        /// Holds the login typed or scanned; the scan path sets the backing field directly.
        /// </summary>
        [DataMember]
        public string EntryLogValue
        {
            get
            {
                return entryLogValue;
            }
            set
            {
                if (entryLogValue != value)
                {
                    entryLogValue = value;
                    OnPropertyChanged("EntryLogValue");
                }
            }
        }

        [DataMember]
        public string EntryPwdValue
        {
            get
            {
                return entryPwdValue;
            }
            set
            {
                if (entryPwdValue != value)
                {
                    entryPwdValue = value;
                    OnPropertyChanged("EntryPwdValue");
                }
            }
        }

        #region Methods

        /// <summary>
        /// Must be called before the popup is confirmed or abandoned, otherwise the result goes
        /// nowhere and only the popup closes.
        /// </summary>
        public void SetLoginTaskCompletion(TaskCompletionSource<(bool, string, string)> completionSource)
        {
            LoginCompletionSource = completionSource;
        }

        #endregion
    }
}
