/*
 * Drives the customer welcome screen: a scanned or typed code is normalized, sent through a
 * WelcomeMessageFactory on a background task, and the returned bookings fill BookingCustomerList
 * with customer entries last. A conformity code picks the toaster: negative is an error, from zero
 * up to below AllOk a warning, AllOk and above information. When a plain search answers exactly
 * AllOk, an extended web search becomes possible. Picking a local or web booking runs a
 * confirmation popup for odd cases and a server check before navigating on; other entries navigate
 * straight away.
 */
using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.WelcomeCustomer;
using ZenraDor.Helpers;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Platform.Common.MessageFactory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Acr.UserDialogs;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using ZenraDor.Entities.WelcomeCustomer.Message;
using ZenraDor.Pages.PopupPages;
using ZenraDor.Pages.Controls;

namespace ZenraDor.ViewModels
{
    public class WelcomeCustomerViewModel : BaseListItemViewModel
    {
        /// <summary>
        /// Created in the two-argument constructor or lazily by GetMessFact; each instance created
        /// is subscribed to the connection service's PropertyChanged.
        /// </summary>
        private WelcomeMessageFactory mMessFactory;
        private ObservableCollection<BookingEntity> bookingCustomerList;
        private BookingEntity selectedItem;
        private string txtLabelHeader;
        private bool isExtendResearchPossible;

        /// <summary>
        /// Does not create the message factory; the first command that needs it gets it through
        /// GetMessFact.
        /// </summary>
        public WelcomeCustomerViewModel(INavigationMediator navigationItem) : base(navigationItem)
        {
            // Not awaited, so construction goes on while the countries load.
            Task.Factory.StartNew(CountryHelper.LoadCountries);
            Title = "Scanner ou saisir une réservation";
            TxtLabelHeader = "Accueil client";
            BookingCustomerList = new ObservableCollection<BookingEntity>();
            IsExtendResearchPossible = false;
        }

        /// <summary>
        /// Also creates the message factory up front and subscribes it to the connection service.
        /// </summary>
        public WelcomeCustomerViewModel(INavigationMediator navigationItem, IConnectionService connService) : base(navigationItem, connService)
        {
            Task.Factory.StartNew(CountryHelper.LoadCountries);
            Title = "Scanner ou saisir une réservation";
            TxtLabelHeader = "Accueil client";
            BookingCustomerList = new ObservableCollection<BookingEntity>();
            IsExtendResearchPossible = false;
            mMessFactory = new WelcomeMessageFactory();
            connService.PropertyChanged += mMessFactory.ListenConnectionEvent;
        }

        /// <summary>
        /// Returns the shared factory, creating it on first use and hooking its
        /// ListenConnectionEvent to connService; after that the same instance and subscription are
        /// reused.
        /// </summary>
        private WelcomeMessageFactory GetMessFact()
        {
            if (mMessFactory == null)
            {
                mMessFactory = new WelcomeMessageFactory();
                connService.PropertyChanged += mMessFactory.ListenConnectionEvent;
            }
            return mMessFactory;
        }

        #region Properties

        [DataMember]
        public ObservableCollection<BookingEntity> BookingCustomerList
        {
            get
            {
                return bookingCustomerList;
            }
            set
            {
                if (bookingCustomerList != value)
                {
                    bookingCustomerList = value;
                    OnPropertyChanged("BookingCustomerList");
                }
            }
        }

        [DataMember]
        public BookingEntity SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (selectedItem != value)
                {
                    selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        [DataMember]
        public string TxtLabelHeader
        {
            get
            {
                return txtLabelHeader;
            }
            set
            {
                if (txtLabelHeader != value)
                {
                    txtLabelHeader = value;
                    OnPropertyChanged("TxtLabelHeader");
                }
            }
        }

        /// <summary>
        /// Becomes true only when a plain search answers exactly AllOk for a non-empty code; a
        /// plain search answering above AllOk, focusing the search entry, ResetData or an extended
        /// search that reached the server sets it to false.
        /// </summary>
        [DataMember]
        public bool IsExtendResearchPossible
        {
            get
            {
                return isExtendResearchPossible;
            }
            set
            {
                if (isExtendResearchPossible != value)
                {
                    isExtendResearchPossible = value;
                    OnPropertyChanged("IsExtendResearchPossible");
                }
            }
        }

        #endregion

        #region Delegates

        public ICommand AddCustomerCmd { get; private set; }
        public ICommand SearchEntryFocusedCmd { get; private set; }
        public ICommand ExtendResearchCmd { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Empties the list and the code and hides the extended search, on top of the base reset.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();
            if (BookingCustomerList != null && BookingCustomerList.Any())
            {
                BookingCustomerList.Clear();
            }
            InputItemCode = string.Empty;
            IsExtendResearchPossible = false;
        }

        protected override void BindCommands()
        {
            base.BindCommands();

            InputItemCodeComittedCmd = new Command<string>(async (string sCode) => 
            {
                var factory = GetMessFact();
                UserDialogs.Instance.ShowLoading("Recherche en cours...");
                //Formatting input
                InputItemCode = FormatScannedInput(sCode);
                // The factory call is moved to Task.Run; the lambda reads InputItemCode, which by
                // then holds the formatted code.
                BookingCollection bMsg = await Task.Run(() => 
                {
                    return factory.GetBookingCollection(InputItemCode);
                });

                // SendProcessOk false means the exchange itself failed; the factory's ErrorMessage
                // is shown if present, otherwise a generic text.
                if (factory.SendProcessOk)
                {
                    int iCodeConformity = -1;
                    string sMessage = string.Empty;
                    iCodeConformity = ChekMessageConformity(bMsg, out sMessage);
                    if (iCodeConformity >= 0)
                    {
                        // Any non-negative answer with bookings replaces the list, even when the
                        // code only earns a warning; an answer with no bookings keeps the previous
                        // list.
                        if (bMsg.Bookings.Count > 0)
                        {
                            UpdateBookingList(bMsg.Bookings);
                        }
                        if (iCodeConformity >= (int)ReturnCodeEnum.AllOk)
                        {
                            // Exactly AllOk with a non-empty code offers the extended web search;
                            // codes above AllOk do not.
                            if (iCodeConformity == (int)ReturnCodeEnum.AllOk)
                            {
                                if (string.IsNullOrEmpty(InputItemCode))
                                {
                                    IsExtendResearchPossible = false;
                                }
                                else
                                {
                                    IsExtendResearchPossible = true;
                                }
                            }
                            else
                            {
                                IsExtendResearchPossible = false;
                            }
                            DisplayInfoToaster(sMessage, ErrorToaster.LENGTH_SHORT);
                        }
                        else
                        {
                            DisplayWarningToaster(sMessage, ErrorToaster.LENGTH_SHORT);
                        }
                    }
                    else
                    {
                        DisplayErrorToaster(sMessage, ErrorToaster.LENGTH_SHORT);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(factory.ErrorMessage))
                    {
                        DisplayErrorToaster(factory.ErrorMessage, ErrorToaster.LENGTH_SHORT);
                    }
                    else
                    {
                        DisplayErrorToaster("Erreur durant la recherche des réservations", ErrorToaster.LENGTH_SHORT);
                    }
                }

                UserDialogs.Instance.HideLoading();
            });

            // Only local (BookingEllevik) and web bookings go through MakeAllBookingVerification;
            // any other type, such as a customer entry, navigates directly.
            ItemSelectedCmd = new Command(async () =>
            {
                bool bWorkFlowConform = true;
                if(SelectedItem != null)
                {
                    if(SelectedItem.Type == BookingType.BookingEllevik || SelectedItem.Type == BookingType.BookingWeb)
                    {
                        bWorkFlowConform = await MakeAllBookingVerification();
                    }
                    if (bWorkFlowConform)
                    {
                        // Awaited, so SelectedItem is still set while NotifyNavigation runs with
                        // this view model; it is cleared only afterwards.
                        await Navigator.NotifyNavigation(Entities.Common.NavigationCommand.GoNext, this);
                    }
                    //Reset selection to avoid auto tap
                    SelectedItem = null;
                }
            });

            // Clears the selection first, so the next step receives this view model with no
            // booking chosen; the navigation task is not awaited.
            AddCustomerCmd = new Command((object selectedItem) =>
            {
                SelectedItem = null;
                Navigator.NotifyNavigation(Entities.Common.NavigationCommand.GoNext, this);
            });

            // Focusing the search entry empties it and withdraws the extended search offer, so a
            // new code starts from scratch.
            SearchEntryFocusedCmd = new Command(() =>
            {
                IsExtendResearchPossible = false;
                InputItemCode = string.Empty;
            });

            // Reuses the code left by the previous search; formatting it again leaves it unchanged
            // unless BarcodeHelper still accepts it as a booking EAN-13.
            ExtendResearchCmd = new Command(async () =>
            {
                var factory = GetMessFact();
                UserDialogs.Instance.ShowLoading("Recherche en cours...");
                InputItemCode = FormatScannedInput(InputItemCode);
                BookingCollection bMsg = await Task.Run(() => 
                {
                    return factory.GetWebBookingCollection(InputItemCode);
                });

                if (factory.SendProcessOk)
                {
                    // Once the server has answered, the extended search is withdrawn whatever the
                    // conformity code.
                    IsExtendResearchPossible = false;
                    int iCodeConformity = -1;
                    string sMsg = string.Empty;

                    iCodeConformity = ChekMessageConformity(bMsg, out sMsg);
                    if (iCodeConformity >= 0)
                    {
                        if (iCodeConformity >= (int)ReturnCodeEnum.AllOk)
                        {
                            // Here the list is replaced only for AllOk and above, and even by an
                            // answer with no bookings, since UpdateBookingList clears first;
                            // warnings leave the list as it was.
                            UpdateBookingList(bMsg.Bookings);
                            DisplayInfoToaster(sMsg, ErrorToaster.LENGTH_SHORT);
                        }
                        else
                        {
                            DisplayWarningToaster(sMsg, ErrorToaster.LENGTH_SHORT);
                        }
                    }
                    else
                    {
                        DisplayErrorToaster(sMsg, ErrorToaster.LENGTH_SHORT);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(factory.ErrorMessage))
                    {
                        DisplayErrorToaster(factory.ErrorMessage, ErrorToaster.LENGTH_SHORT);
                    }
                    else
                    {
                        DisplayErrorToaster("Erreur durant la recherche des réservations", ErrorToaster.LENGTH_SHORT);
                    }
                }

                UserDialogs.Instance.HideLoading();
            });
        }

        /// <summary>
        /// This list has no header model.
        /// </summary>
        protected override BaseModel GetHeader()
        {
            return null;
        }

        /// <summary>
        /// Try formatting not mandatory scanned reading, secured way to return a valid input
        /// </summary>
        /// <param name="readingCode"></param>
        /// <returns></returns>
        private string FormatScannedInput(string readingCode)
        {
            string sConvStr = string.Empty;
            // IsCodeEAN13Booking takes the code by ref, so the string trimmed below is whatever
            // the helper leaves in readingCode.
            if (BarcodeHelper.IsCodeEAN13Booking(ref readingCode))
            {
                // Drops the last character (the EAN-13 check digit) and the first three, then the
                // leading zeros: "2000000123455" becomes "200000012345", then "000012345", then
                // "12345". A code made only of zeros ends as an empty string.
                sConvStr = readingCode.Remove(readingCode.Length - 1, 1).Remove(0, 3);
                sConvStr = sConvStr.TrimStart(new[] { '0' });
            }
            else
            {
                sConvStr = readingCode;
            }
            return sConvStr;
        }

        /// <summary>
        /// Asks the server to check one booking with the given check type and returns (conformity
        /// code, message, local booking). If the exchange fails, the code stays -1 and the message
        /// is the factory's error or a generic one; the local booking is only taken from a
        /// successful answer. The loading dialog is hidden before the result is examined.
        /// </summary>
        private async Task<(int, string, BookingEntity)> CheckBooking (string sCode, string sType)
        {
            int iResultMessConformity = -1;
            string sMessConformity = string.Empty;
            BookingEntity localBookingMsg = null;
            WelcomeMessageFactory messFact = GetMessFact();
            UserDialogs.Instance.ShowLoading("Vérification réservation ...");
            BookingCollection bMsg = await Task.Run(() => 
            {
                return messFact.CheckBooking(sCode, sType);
            });
            UserDialogs.Instance.HideLoading();

            if (messFact.SendProcessOk)
            {
                iResultMessConformity = ChekMessageConformity(bMsg, out sMessConformity);
                if (bMsg.localBookingMsg != null)
                {
                    localBookingMsg = bMsg.localBookingMsg;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(messFact.ErrorMessage))
                {
                    sMessConformity = messFact.ErrorMessage;
                }
                else
                {
                    sMessConformity = "Erreur durant la vérification de la réservation";
                }
            }
            return (iResultMessConformity, sMessConformity, localBookingMsg);
        }

        /// <summary>
        /// Returns true only when the user goes ahead and the server check answers AllOk or above.
        /// A confirmation popup appears only for a far start date (iOverdated 1) or a booking from
        /// another store (sFromDiffMag "1"); otherwise bisConfirm stays true and the check runs
        /// directly.
        /// </summary>
        private async Task<bool> MakeAllBookingVerification()
        {
            bool bResult = false;
            (int, string, BookingEntity) tMethodCheck = (0, string.Empty, null);
            //Confirm strategy
            string sMsgPop = string.Empty;
            string sTxtBtnOne = "Servir", sTxtBtnTwo = "Abandonner";
            bool bisConfirm = true;
            // iOverdated, not iOutdated, drives the start-date warning; UpdateBookingList uses the
            // same flag for the red text.
            bool bStartingDateVisible = SelectedItem.iOverdated == 1;
            bool bMagDisplay = !string.IsNullOrEmpty(SelectedItem.sFromDiffMag) && SelectedItem.sFromDiffMag == "1";
            if (bStartingDateVisible || bMagDisplay)
            {
                if (bStartingDateVisible && bMagDisplay)
                {
                    sMsgPop = "Le magasin de provenance de la réservation est différent du magasin de connexion du pocket et la date de début de la réservation est lointaine !";
                }
                else if (bMagDisplay)
                {
                    sMsgPop = "Le magasin de provenance de la réservation est différent du magasin de connexion du pocket !";
                }
                else if (bStartingDateVisible)
                {
                    sMsgPop = "La date de début de la réservation est lointaine !";
                }
                // Waits for the popup's answer; false leads to the abandon toaster and a false
                // result.
                bisConfirm = await CustomPopup.ConfirmPopupAsync<BookingConfirmPopup>(new PopupViewModel.BookingConfirmPopupVM
                {
                    Msg = sMsgPop,
                    IsMagVisible = bMagDisplay,
                    NameMag = SelectedItem.sLabMag,
                    IsStartingDateVisible = bStartingDateVisible,
                    StartingDate = SelectedItem.RawDate,
                    TxtBtnConfirn = sTxtBtnOne,
                    TxtBtnCancel = sTxtBtnTwo
                });
            }

            if (bisConfirm)
            {
                //Process booking call methods
                string sWarningMsg = string.Empty;

                // Web bookings use the "checkWeb" check and local ones "check"; for any other type
                // tMethodCheck keeps its (0, empty, null) start value.
                if (SelectedItem.Type == BookingType.BookingWeb)
                {
                    tMethodCheck = await CheckBooking(SelectedItem.Code, "checkWeb");
                }
                else if (SelectedItem.Type == BookingType.BookingEllevik)
                {
                    tMethodCheck = await CheckBooking(SelectedItem.Code, "check");
                }

                if (tMethodCheck.Item1 >= 0)
                {
                    if (tMethodCheck.Item1 >= (int)ReturnCodeEnum.AllOk)
                    {
                        // Code 11 with a local booking: the local entry replaces the selection
                        // through the field, so no PropertyChanged fires, and later reads of
                        // SelectedItem, including the Expired test and the navigation that
                        // follows, use it.
                        if(tMethodCheck.Item1 == 11 && tMethodCheck.Item3 != null)
                        {
                            //If isDuplicate, local match the WS return is just for the delay/state refresh
                            selectedItem = tMethodCheck.Item3;
                            sWarningMsg = "Cette résa est déjà importée sur Ellevik !";
                        }

                        // An expired booking still passes; its warning is joined to any earlier
                        // one with a line break and shown as a long toaster.
                        if (SelectedItem.Expired == 1)
                        {
                            if (!string.IsNullOrEmpty(sWarningMsg))
                            {
                                sWarningMsg += "\n";
                            }
                            sWarningMsg += "Attention : la réservation sélectionnée est périmée !";
                        }
                        if (!string.IsNullOrEmpty(sWarningMsg))
                        {
                            DisplayWarningToaster(sWarningMsg, ErrorToaster.LENGTH_LONG);
                        }
                        bResult = true;
                    }
                    else
                    {
                        DisplayWarningToaster(tMethodCheck.Item2, ErrorToaster.LENGTH_SHORT);
                    }
                }
                else
                {
                    DisplayErrorToaster(tMethodCheck.Item2, ErrorToaster.LENGTH_SHORT);
                }
            }
            else
            {
                DisplayInfoToaster("Abandon de la réservartion", ErrorToaster.LENGTH_SHORT);
            }
            return bResult;
        }

        private void UpdateBookingList(List<BookingEntity> bookings)
        {
            // Clears first, so the collection holds only the given list. The OrderBy key is false
            // for non-customer entries and true for customers, and false sorts first, so customers
            // move to the end while OrderBy keeps the order within each group: Web, Customer,
            // Ellevik becomes Web, Ellevik, Customer.
            BookingCustomerList.Clear();

            //Reordering list
            bookings = bookings.OrderBy(b => b.Type == BookingType.Customer).ToList();

            if (bookings.Any())
            {
                foreach (BookingEntity booking in bookings)
                {
                    if (booking.Type == BookingType.BookingEllevik || booking.Type == BookingType.BookingWeb)
                    {
                        // Only local and web bookings are colored: a green light when iOutdated is
                        // 0 and red text when iOverdated is 1. Both may apply, and the colors are
                        // set on the entity objects themselves.
                        if (booking.iOutdated == 0)
                        {
                            booking.cLightColor = Color.FromHex("32CC96");
                        }
                        if (booking.iOverdated == 1)
                        {
                            booking.cTxtColor = Color.Red;
                        }
                    }
                    BookingCustomerList.Add(booking);
                }
            }
        }

        #endregion
    }
}
