/*
 * Holds the customer form for the selected booking and decides what validation does.
 * InitializeData resets the state and builds a separate CustomerEntity from the incoming customer
 * as CustomerDataSource. It then edits the booking's own customer object as CustomerData, resolves
 * its country and, on a worker thread, loads the cities for its zip code. Validation checks the
 * names and the email, then imports a web booking, saves a customer whose fields differ from
 * CustomerDataSource, or just navigates on. Both the import and the save end in
 * AfterCustomerCreation. The view must assign CityEntry and CityPicker before ResetData or the
 * zip-code handlers run, because those methods toggle the two controls directly.
 */
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using ZenraDor.Controllers;
using Xamarin.Forms;
using ZenraDor.Helpers;
using ZenraDor.Platform.Common.MessageFactory;
using ZenraDor.Entities.CustomerDetails;
using System.Collections.Generic;
using System.Linq;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.WelcomeCustomer;
using Acr.UserDialogs;

namespace ZenraDor.ViewModels
{
    //*****************************************************************************
    /// <summary>
    /// ViewModel associé à la gestion des informations client.
    /// </summary>
    public class CustomerDetailsViewModel : ConnectedMenuViewModel
    {
        #region Variable & Const

        /// <summary>
        /// Holds the raw text of the country entry, kept apart from CustomerData.Country so that
        /// CheckCountryEntry can resolve it and rewrite it to the resolved name.
        /// </summary>
        private string countryInputName;
        /// <summary>
        /// Backs the city picker list, which is replaced on each successful zip-code lookup and
        /// cleared in place otherwise.
        /// </summary>
        private List<CityEntity> cities;
        private CityEntity selectedCity;
        private bool isCitiesEnabled;
        private CustomerEntity customerData;
        #endregion

        #region Constructor
        public CustomerDetailsViewModel(INavigationMediator navigationItem) : base(navigationItem) { Title = "Détails client"; }
        public CustomerDetailsViewModel(INavigationMediator navigationItem, IConnectionService connService) : base(navigationItem, connService) { Title = "Détails client"; }
        #endregion

        #region Property

        /// <summary>
        /// Code de la réservation en cours
        /// </summary>
        public string BookingCode { get; set; }

        /// <summary>
        /// Code de la réservation centrale
        /// </summary>
        public string BookingCentralCode { get; set; }

        /// <summary>
        /// Dernier type de réservation utilisé
        /// </summary>
        public BookingType BookingType { get; set; }


        /// <summary>
        /// idMag de la réservation en cours
        /// </summary>
        public string sIdMagRef { get; set; }
        /// <summary>
        /// Code du magasin issu de la réservation en cours
        /// </summary>
        public string sCodeMagResaIsFrom { get; set; }

        [DataMember]
        public string CountryInputName
        {
            get
            {
                return countryInputName;
            }
            set
            {
                // Notifies only on a real change, so when CheckCountryEntry writes back an
                // identical name no notification is raised.
                if (countryInputName != value)
                {
                    countryInputName = value;
                    OnPropertyChanged(nameof(CountryInputName));
                }
            }
        }

        /// <summary>
        /// Liste des villes disponibles suivant le code postal
        /// </summary>
        [DataMember]
        public List<CityEntity> Cities
        {
            get { return cities; }
            set
            {
                // This is a reference comparison, so clearing the current list in place raises no
                // notification; only assigning another list instance does.
                if (cities != value)
                {
                    cities = value;
                    OnPropertyChanged(nameof(Cities));
                }
            }
        }

        /// <summary>
        /// Ville sélectionnée
        /// </summary>
        [DataMember]
        public CityEntity SelectedCity
        {
            get { return selectedCity; }
            set
            {
                if (selectedCity != value)
                {
                    selectedCity = value;
                    OnPropertyChanged(nameof(SelectedCity));
                }
            }
        }

        /// <summary>
        /// Flag indiquant de l'état du picker des villes
        /// </summary>
        [DataMember]
        public bool IsCitiesEnabled
        {
            get { return isCitiesEnabled; }
            set
            {
                if (isCitiesEnabled != value)
                {
                    isCitiesEnabled = value;
                    OnPropertyChanged(nameof(IsCitiesEnabled));
                }
            }
        }

        /// <summary>
        /// Données saisies par l'utilisateur
        /// </summary>
        [DataMember]
        public CustomerEntity CustomerData
        {
            get { return customerData; }
            set
            {
                // This is a reference comparison as well, so edits to fields of the same
                // CustomerEntity do not raise CustomerData notifications here.
                if (customerData != value)
                {
                    customerData = value;
                    OnPropertyChanged(nameof(CustomerData));
                }
            }
        }

        /// <summary>
        /// Sauvegarde des données provenant de Ellevik
        /// </summary>
        public CustomerEntity CustomerDataSource { get; set; }

        #endregion
        #region Command

        /// <summary>
        /// Commande associé à la validation
        /// </summary>
        public ICommand ValidationCmd { get; private set; }

        /// <summary>
        /// Resolves the typed country when the entry loses focus.
        /// </summary>
        public ICommand CountryEntryUnfocused { get; set; }

        /// <summary>
        /// Switches between the city picker and the free-text city entry once the zip code is
        /// entered.
        /// </summary>
        public ICommand ZipCodeCompleted { get; set; }

        /// <summary>
        /// UI du text box de la ville
        /// </summary>
        public Entry CityEntry { get; internal set; }
        /// <summary>
        /// UI du picker des villes
        /// </summary>
        public Picker CityPicker { get; internal set; }

        #endregion
        #region Override

        protected override void BindCommands()
        {
            base.BindCommands();

            ValidationCmd = new Command(async () =>
            {
                await OnDataValidated();
            });
            CountryEntryUnfocused = new Command(() =>
            {
                CheckCountryEntry();
            });

            ZipCodeCompleted = new Command(() =>
            {
                OnZipCodeCompleted();
            });
        }

        #endregion

        #region function

        /// <summary>
        /// Méthode asynchrone associé à la commande de validation
        /// </summary>
        private async Task OnDataValidated()
        {
            // CheckInputData also defaults the country and copies the picked city into
            // CustomerData, so these changes happen before any branch below, even when validation
            // fails.
            if (!CheckInputData(out string message))
            {
                DisplayWarningToaster(message);
            }
            else
            {
                // Web bookings always go through the import, even when nothing changed; other
                // bookings are saved only if a field differs from CustomerDataSource.
                if (BookingType == BookingType.BookingWeb)
                {
                    await DownloadCustomerData();
                }
                else
                {
                    if (AreCustomerDataChanged())
                    {
                        await SaveCustomerData();
                    }
                    else
                    {
                        // For an unchanged, non-web customer there is no server call, and the view
                        // model itself is sent as the navigation payload.
                        await Navigator.NotifyNavigation(NavigationCommand.GoNext, this);
                    }
                }
            }
        }

        /// <summary>
        /// Méthode associé au "TextChanged" de CountryEntry
        /// </summary>
        private void CheckCountryEntry()
        {
            // An empty entry clears the country instead of resolving it.
            if (!string.IsNullOrEmpty(CountryInputName))
            {
                CustomerData.Country = CountryHelper.GetCountry(CountryInputName);

                if (CustomerData.Country == null)
                {
                    DisplayWarningToaster("Problème durant le chargement de la liste des pays");
                    CustomerData.Country = null;
                }
                else
                {
                    // If the helper returns a country whose Name differs from the typed text, the
                    // entry is rewritten to that Name, so the user sees the resolved value.
                    if (!CountryInputName.Equals(CustomerData.Country.Name))
                    {
                        CountryInputName = CustomerData.Country.Name;
                    }
                }
            }
            else
            {
                CustomerData.Country = null;
            }
        }

        /// <summary>
        /// Test si le pays a été modifié par rapport au pays récupéré sur ellevik.
        /// </summary>
        private bool IsCountryChanged()
        {
            // Both countries null counts as unchanged; one null and one set counts as changed; two
            // set countries are compared by name.
            bool retValue = false;

            if (CustomerDataSource.Country != null && CustomerData.Country == null)
            {
                retValue = true;
            }
            else if (CustomerDataSource.Country == null && CustomerData.Country != null)
            {
                retValue = true;
            }
            else if (CustomerDataSource.Country != null && CustomerData.Country != null)
            {
                // The two-argument string.Compare is culture-sensitive and case-sensitive, so
                // "france" against "France" counts as a change.
                retValue = string.Compare(CustomerDataSource.Country.Name, CustomerData.Country.Name) != 0;
            }

            return retValue;
        }

        /// <summary>
        /// Action effectué si le code postal est renseigné.
        /// </summary>
        private void OnZipCodeCompleted()
        {
            // Visibility follows the customer's display flags before any lookup, so the right
            // control is already shown when focus moves.
            CityPicker.IsVisible = CustomerData.DisplayCityList;
            CityEntry.IsVisible = CustomerData.DisplayCityText;

            if (CustomerData.DisplayCityList)
            {
                // The city lookup is a blocking factory call, so it runs on a worker thread, and
                // focus is then posted back to the main thread.
                Task.Run(() =>
                {
                    CheckZipCodeEntry(false);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        CityPicker.Focus();
                    });
                });
            }
            else
            {
                CityEntry.Focus();
            }
        }

        /// <summary>
        /// Only InitializeData passes true, to preselect the city already stored on the customer.
        /// </summary>
        private void CheckZipCodeEntry(bool setCity = false)
        {
            if (!string.IsNullOrEmpty(CustomerData.ZipCode))
            {
                // Runs on the caller's thread, which is a worker thread here; the list assignment
                // is posted to the main thread inside.
                UpdateCitiesByZipCode(CustomerData.ZipCode);

                if (setCity && !string.IsNullOrEmpty(CustomerData.City) && CustomerData.DisplayCityList)
                {
                    // The stored city must equal a list entry's Name exactly; with no match the
                    // form falls back to the free-text entry showing the stored city.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SelectedCity = Cities?.FirstOrDefault(c => c.Name.Equals(CustomerData.City));

                        if (SelectedCity == null)
                        {
                            CityPicker.IsVisible = false;
                            CityEntry.IsVisible = true;
                        }
                    });
                }
            }
            else if (Cities != null && Cities.Any())
            {
                // An empty zip code empties the existing list in place; because the reference
                // stays the same, the Cities setter raises no notification.
                Cities.Clear();
            }
        }

        /// <summary>
        /// Gestion de l'autocompletion des villes grâce au code postal
        /// </summary>
        private void UpdateCitiesByZipCode(string zipCode)
        {
            // The picker is disabled during the lookup and re-enabled only when the lookup
            // succeeds with at least one city; on failure it stays disabled and Cities keeps its
            // previous value.
            IsCitiesEnabled = false;

            CityMessageFactory factory = new CityMessageFactory();
            CityCollection cities = factory.GetCityList(zipCode);

            //Si le traitement c'est bien déroulé
            if (factory.SendProcessOk)
            {
                //Le update list doit être dans le thread principal car il touche l'UI.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The local named cities hides the field here, and the list assigned to Cities
                    // comes from the response.
                    Cities = cities.Cities;

                    IsCitiesEnabled = Cities.Any();
                });
            }
        }

        /// <summary>
        /// Charger les informations concernant le client et la réservation
        /// </summary>
        internal void InitializeData(BookingEntity selectedBooking)
        {
            // Resetting first prevents values from a previous booking from surviving into this
            // one; the reset also needs CityPicker and CityEntry to be set.
            ResetData();

            if (selectedBooking != null)
            {
                // AreCustomerDataChanged compares against this separate entity, while CustomerData
                // is the booking's own customer, so form edits show on the booking object.
                CustomerDataSource = new CustomerEntity(selectedBooking.Customer);
                CustomerData = selectedBooking.Customer;
                BookingCode = selectedBooking.Code;
                BookingCentralCode = selectedBooking.CentralCode;
                BookingType = selectedBooking.Type;
                sIdMagRef = selectedBooking.sIdMagRef;
                sCodeMagResaIsFrom = selectedBooking.sCodeMag;    // Code magasin de sorti

                // The stored country name goes into the entry and is then resolved, which can
                // rewrite the text.
                if (CustomerData.Country != null)
                {
                    CountryInputName = CustomerData.Country.Name;
                    CheckCountryEntry();
                }

                if (!string.IsNullOrEmpty(CustomerData.ZipCode) && CustomerData.DisplayCityList)
                {
                    Task.Run(() =>
                    {
                        // Passes true so that the stored city is preselected once the list
                        // arrives.
                        CheckZipCodeEntry(true);
                    });
                }
            }
        }

        /// <summary>
        /// Fonction utilisée pour remettre à zéro les informations client.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();

            // Fresh empty entities replace the previous ones, so no comparison or binding keeps
            // pointing at the old customer.
            CustomerDataSource = new CustomerEntity();
            CustomerData = new CustomerEntity();
            SelectedCity = null;
            if (Cities != null)
            {
                // The old list is emptied before it is released, so any holder of that same
                // reference sees it emptied.
                Cities.Clear();
                Cities = null;
            }
            CountryInputName = string.Empty;
            BookingCentralCode = string.Empty;
            BookingCode = string.Empty;
            BookingType = BookingType.None;
            // The default layout after a reset is the free-text city entry with the picker hidden.
            CityPicker.IsVisible = false;
            CityEntry.IsVisible = true;
            sCodeMagResaIsFrom = "";
        }

        /// <summary>
        /// Méthode permettant de vérifier la validité des données saisies par l'utilisateur
        /// </summary>
        /// <param name="message">Message recception d'erreur de vérification</param>
        private bool CheckInputData(out string message)
        {
            bool retValue = true;
            message = string.Empty;

            // Both names are required; when either is empty the email check below is skipped and
            // the name message is returned.
            retValue = !string.IsNullOrEmpty(CustomerData.Firstname);
            retValue = retValue && !string.IsNullOrEmpty(CustomerData.Lastname);

            if (!retValue)
            {
                message = "Le nom et le prénom du client sont vides";
            }

            // When the country is missing, France is filled in during validation, and this stays
            // in CustomerData even if validation fails.
            if (CustomerData.Country == null)
            {
                CustomerData.Country = CountryHelper.GetCountry("France");
            }

            // A picked city overrides the typed city only while the picker is visible.
            if (CityPicker.IsVisible && SelectedCity != null)
            {
                CustomerData.City = SelectedCity.Name;
            }

            // An empty email is accepted; an email equal to EmailPasseRegex skips the pattern, for
            // example Email "x" with EmailPasseRegex "x" passes without the regex.
            if (retValue && !string.IsNullOrEmpty(CustomerData.Email))
            {
                if (string.IsNullOrEmpty(CustomerData.EmailPasseRegex) || CustomerData.Email != CustomerData.EmailPasseRegex)
                {
                    if (!Regex.IsMatch(CustomerData.Email, RegexHelper.EmailPatern))
                    {
                        retValue = false;
                        message = "Format de l'email incorrect";
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// Test si les données client ont été modifiées par rapport à son état initial
        /// </summary>
        /// <returns>True : Des données ont été modifiées | False : les données n'ont pas été modifiées</returns>
        private bool AreCustomerDataChanged()
        {
            bool retValue = false;

            // A customer without a code counts as changed, so customers that have no code yet are
            // always saved.
            retValue = string.IsNullOrEmpty(CustomerData.Code);

            if (!retValue)
            {
                // Fields are checked in order and the checks stop at the first difference;
                // string.Compare treats null as less than "", so an empty field against a null
                // source counts as a change.
                retValue = string.Compare(CustomerData.Address, CustomerDataSource.Address) != 0;
            }

            if (!retValue)
            {
                retValue = string.Compare(CustomerData.City, CustomerDataSource.City) != 0;
            }

            if (!retValue)
            {
                retValue = IsCountryChanged();
            }

            if (!retValue)
            {
                retValue = string.Compare(CustomerData.Email, CustomerDataSource.Email) != 0;
            }

            if (!retValue)
            {
                retValue = string.Compare(CustomerData.Firstname, CustomerDataSource.Firstname) != 0;
            }

            if (!retValue)
            {
                retValue = string.Compare(CustomerData.Lastname, CustomerDataSource.Lastname) != 0;
            }

            if (!retValue)
            {
                retValue = string.Compare(CustomerData.PhoneNumber, CustomerDataSource.PhoneNumber) != 0;
            }

            if (!retValue)
            {
                retValue = string.Compare(CustomerData.ZipCode, CustomerDataSource.ZipCode) != 0;
            }

            return retValue;
        }

        /// <summary>
        /// Méthode permettant d'enregistrer les données client dans Ellevik
        /// </summary>
        private async Task SaveCustomerData()
        {
            CustomerMessageFactory factory = new CustomerMessageFactory();
            CustomerMsgResponse response = null;

            UserDialogs.Instance.ShowLoading("Sauvegarde informations client en cours ...");
            // The save call runs on a worker thread while the loading overlay is shown, and the
            // closure captures the response.
            await Task.Run(() => response = factory.SaveCustomerData(CustomerData));
            UserDialogs.Instance.HideLoading();

            // Success is judged only by SendProcessOk, after which response.CustomerCode is read.
            if (factory.SendProcessOk)
            {
                DisplayInfoToaster("Les données du client ont été sauvegardées");

                await AfterCustomerCreation(response.CustomerCode);
            }
            else
            {
                DisplayErrorToaster(factory.ErrorMessage);
            }
        }

        /// <summary>
        /// Télécharger les données clients
        /// </summary>
        private async Task DownloadCustomerData()
        {
            CustomerMessageFactory factory = new CustomerMessageFactory();
            CustomerMsgResponse response = null;

            UserDialogs.Instance.ShowLoading("Import en cours...");
            // The booking codes, the edited customer, the store reference and the origin store
            // code all travel in a single call.
            await Task.Run(() => response = factory.DownloadCustomerData(BookingCode, BookingCentralCode, CustomerData, sIdMagRef, sCodeMagResaIsFrom));
            UserDialogs.Instance.HideLoading();

            if (factory.SendProcessOk)
            {
                if (response != null)
                {
                    // On a clean response the returned booking code replaces the current one and
                    // the type becomes BookingEllevik, so a later validation goes through the save
                    // path instead of the import.
                    if (!response.HasError && !response.HasWarning)
                    {
                        DisplayInfoToaster("Réservation importée depuis ellevikResa et données client sauvegardées");

                        BookingCode = response.BookingCode;
                        BookingType = BookingType.BookingEllevik;

                        await AfterCustomerCreation(response.CustomerCode);
                    }
                    else if (response.HasError)
                    {
                        // When both are flagged, the error wins over the warning; an empty message
                        // falls back to a text that includes the returned code.
                        if (string.IsNullOrEmpty(response.ReturnedError.Message))
                        {
                            DisplayErrorToaster("Erreur durant la sauvegarde des informations du client [error code " + response.ReturnedError.Code + "]");
                        }
                        else
                        {
                            DisplayErrorToaster(response.ReturnedError.Message);
                        }
                    }
                    else if (response.HasWarning)
                    {
                        if (string.IsNullOrEmpty(response.ReturnedWarning.Message))
                        {
                            DisplayWarningToaster("Avertissement durant la sauvegarde des informations du client [Avertissement code " + response.ReturnedWarning.Code + "]");
                        }
                        else
                        {
                            DisplayWarningToaster(response.ReturnedWarning.Message);
                        }
                    }
                }
                else
                {
                    // The send succeeded but no response object came back, so only a warning is
                    // shown and no navigation happens.
                    DisplayWarningToaster("Ellevik n'a renvoyé aucune information !");
                }
            }
            else
            {
                DisplayErrorToaster(factory.ErrorMessage);
            }

        }

        /// <summary>
        /// Fonction appeller si le customerData à changé.
        /// </summary>
        private async Task AfterCustomerCreation(string newCustomerCode)
        {
            // The code is stored before navigating, so the next screen sees it, and
            // AreCustomerDataChanged no longer treats this customer as new.
            CustomerData.Code = newCustomerCode;

            await Navigator.NotifyNavigation(NavigationCommand.GoNext, this);
        }
        #endregion
    }
}
