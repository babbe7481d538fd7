/*
 * Checks serving a customer from the device against the server's data: the welcome search,
 * choosing a booking, the customer's details, linking items to booking lines, the setting wizard,
 * output control and the 30-day category forecast. The second group runs the refusals and error
 * paths of the same pages. The helpers at the end open the usual starting points: OpenWelcome
 * connects and shows the welcome page, and OpenBooking goes on through a booking's customer
 * details to its lines. ToSkierType walks one item's wizard to its last step, and Day builds dates
 * relative to today. Each test has its own fresh copy of the data, so items linked or taken out in
 * one test are free again in the next.
 */
using System;
using System.Threading;
using Xunit;

namespace ZenraDor.Tests
{
    /// <summary>
    /// Serving a customer: welcome search, customer details, booking check-out, ski setting, output control and the
    /// 30-day category forecast, by use from the device against the Ellevik server's Accueil data.
    /// </summary>
    public class WelcomeTests
    {
        #region Jobs

        [Fact]
        public void Welcome_FindsByTypedNameHardwareScanAndCamera()
        {
            using var shop = OpenWelcome();

            // Typing a name searches at once; the green toast counts the results, which include
            // both a booking row and a customer row.
            shop.Pocket.Type("inputItemEntry", "girard");
            var sScreen = shop.WaitFor("toast (green): 2 résultat(s) dans Ellevik");
            Assert.Contains("[0] RC26-1042 | Julien GIRARD", sScreen);
            Assert.Contains("[1] Julien GIRARD", sScreen);

            // EAN13 of booking 1043, then of booking 1050: stripped to the booking number
            shop.Pocket.Keys("2000000010434");
            // The NewLine makes sure the entry holds only the booking number, not the full scanned
            // code.
            Assert.Contains("entry inputItemEntry: 1043" + Environment.NewLine, shop.WaitFor("[0] RC26-1043 | Camille MOREL"));
            shop.Pocket.Tap("StartCameraButton");
            shop.WaitFor("== ZXingScannerPage");
            // The camera path must strip the scanned code in the same way as a hardware scan.
            shop.Pocket.Camera("2000000010502");
            Assert.Contains("entry inputItemEntry: 1050" + Environment.NewLine, shop.WaitFor("[0] RC26-1050 | Lucas FOURNIER"));
        }

        [Fact]
        public void Welcome_ExtendResearch_ListsTheWebBookings()
        {
            using var shop = OpenWelcome();
            shop.Pocket.Type("inputItemEntry", "leroy");
            // Only once a search finds nothing locally is btnExtendResearch offered; the test
            // waits for that message before tapping it.
            shop.WaitFor("Aucun résultat dans Ellevik pour leroy");

            shop.Pocket.Tap("btnExtendResearch");

            var sScreen = shop.WaitFor("toast (green): 1 réservation(s) web");
            Assert.Contains("[0] WEB-7001 | Emma LEROY", sScreen);
            // After the extended search the button disappears, so it cannot be run twice.
            Assert.DoesNotContain("btnExtendResearch", sScreen);
        }

        [Fact]
        public void Serve_OtherShopAsksToConfirm_StateUOpensTheBookingDirectly()
        {
            using var shop = OpenWelcome();
            shop.Pocket.Type("inputItemEntry", "1050");
            shop.WaitFor("RC26-1050");
            shop.Pocket.Select("RC26-1050");
            // A booking of another shop first asks for confirmation, and the popup names that
            // shop.
            Assert.Contains("label lblNameMag: Val Thorens Caron", shop.WaitFor("popup BookingConfirmPopup"));

            shop.Pocket.Tap("btnConfirm");
            // After confirming, the customer details open already filled in from the booking.
            Assert.Contains("entry surnameEntry: FOURNIER", shop.WaitFor("== wCustomerDetails"));

            // Booking 1043 is being served (state U): straight to its lines
            shop.Pocket.Back();
            shop.WaitFor("== WelcomeCustomer");
            shop.Pocket.Type("inputItemEntry", "1043");
            shop.WaitFor("RC26-1043");
            shop.Pocket.Select("RC26-1043");
            // A booking in state U skips both the popup and the customer details and opens
            // directly on its lines.
            Assert.StartsWith("== BookingDetails", shop.WaitFor("[0] 1:SKI>MOREL Camille | 160 | @A2 3 j"));
        }

        [Fact]
        public void NewCustomer_DetailsSavedWithCountryAndZipCity_OpensTheOutputControl()
        {
            using var shop = OpenWelcome();
            shop.Pocket.Tap("btnAddCustomer");
            shop.WaitFor("== wCustomerDetails");

            shop.Pocket.Type("surnameEntry", "dubois");
            shop.Pocket.Type("nameEntry", "marie");
            shop.Pocket.Type("emailEntry", "marie.dubois@example.fr");
            shop.Pocket.Type("phoneEntry", "06 12 12 12 12");
            shop.Pocket.Type("countryEntry", "fra");
            shop.Pocket.Type("addressEntry", "Chalet Le Bouquetin");
            // The country is checked only after another field has been typed, waiting until the
            // entry shows the full name that fra was completed to.
            shop.WaitFor("entry countryEntry: France");
            shop.Pocket.Type("zipCodeEntry", "73440");
            shop.WaitFor("Les Menuires");
            // The zip code fills the city picker, whose choices include Les Menuires; Select with
            // the picker's id picks Val Thorens instead.
            shop.Pocket.Select("Val Thorens", "cityPicker");
            shop.Pocket.Tap("btnValid");

            // A new customer saved without a booking goes to output control, with the first name
            // capitalised on the name button.
            var sScreen = shop.WaitFor("== OutputControl");
            Assert.Contains("Les données du client ont été sauvegardées", sScreen);
            Assert.Contains("button CustomerNameButton: Marie", sScreen);
        }

        [Fact]
        public void BookingDetails_LinksCardAndExtraItem_ValidatesWithMissingLines()
        {
            using var shop = OpenBooking("1042");
            // Scanning an item onto the selected line opens its setting wizard; btnRetour leaves
            // the wizard without a value and keeps the item linked.
            shop.Pocket.Keys("310102");
            shop.WaitFor("button btn1: (1) 10-13 kg");
            shop.Pocket.Tap("btnRetour");
            shop.WaitFor("[0] 1:SKI>GIRARD Julien | 170 | 310102");
            // Tapping the second line selects it, so the next scan goes to that line instead of
            // the first.
            shop.Pocket.Tap("2:CHAUSS>GIRARD Julien");
            shop.Pocket.Keys("310202");
            shop.WaitFor("[1] 2:CHAUSS>GIRARD Julien | 43 | 310202");

            shop.Pocket.Keys("2020000000011");
            shop.WaitFor("button DisplayFollowingCardBUtton");
            shop.Pocket.Tap("AddExtraItemButton");
            shop.WaitFor("Scanner ou saisir le nouvel article");
            // Answer types the extra item's code into the prompt, and the item gets a new fifth
            // line.
            shop.Pocket.Answer("310401");
            shop.WaitFor("[4] 5:BATONS>GIRARD Julien");
            shop.Pocket.Tap("ValidateButton");
            // Two lines are still unlinked, so validating asks for confirmation before it goes on.
            shop.WaitFor("2 articles manquant, voulez-vous continuer ?");
            shop.Pocket.Answer("Valider");

            var sScreen = shop.WaitFor("== MainMenu");
            Assert.Contains("Carte suiveuse 2020000000011 associée au pointage", sScreen);
            Assert.Contains("Ticket validé : le matériel a bien été attribué", sScreen);
        }

        [Fact]
        public void BookingDetails_BackWithLinkedLines_DeletesTheSkimanSheet()
        {
            using var shop = OpenBooking("1042");
            shop.Pocket.Tap("2:CHAUSS>GIRARD Julien");
            shop.Pocket.Keys("310201");
            shop.WaitFor("| 43 | 310201");

            // Leaving a booking that has linked lines offers to delete the skiman sheet that the
            // link created.
            shop.Pocket.Back();
            shop.WaitFor("Une fiche skiman est en cours de création");
            shop.Pocket.Answer("Supprimer");

            shop.WaitFor("toast (green): Fiche skiman supprimée");
            // The item is free again: another customer can take it out
            shop.Pocket.Back();
            shop.WaitFor("== WelcomeCustomer");
            shop.Pocket.Back();
            shop.WaitFor("== MainMenu");
            shop.Pocket.Tap("btnOutputControl");
            shop.WaitFor("== OutputControl");
            // This scan would be refused as already out if deleting the sheet had not freed the
            // item.
            shop.Pocket.Keys("310201");
            shop.WaitFor("Article 310201 ajouté");
        }

        [Fact]
        public void Setting_WizardGivesTheValue_ThenTheNextLineTakesTheNextScan()
        {
            using var shop = OpenBooking("1042");

            shop.Pocket.Keys("310101");
            // The wizard shows the booked skier's weight in its title, and button 11 is the
            // matching range; each tap moves to the next step.
            Assert.Contains("button btn11: (11) 67-78 kg", shop.WaitFor("label lblNomWizardReglage: Poids du skieur (78 kg)"));
            shop.Pocket.Tap("btn11");
            shop.WaitFor("Taille du skieur (182 cm)");
            shop.Pocket.Tap("btn5");
            shop.WaitFor("Âge du skieur");
            shop.Pocket.Tap("btn2");
            shop.WaitFor("Longueur de semelle");
            shop.Pocket.Tap("btn6");
            shop.WaitFor("button btnIntermediaire: (2) Intermédiaire");
            shop.Pocket.Tap("btnIntermediaire");

            var sScreen = shop.WaitFor("[0] 1:SKI>GIRARD Julien | 170 | 310101 | 4");
            Assert.Contains("toast (green): Article 310101 réglé à 4", sScreen);
            // Once the setting is done, the next scan goes to the second line without tapping it.
            shop.Pocket.Keys("310201");
            shop.WaitFor("[1] 2:CHAUSS>GIRARD Julien | 43 | 310201");
        }

        [Fact]
        public void OutputControl_LineMenuDeleteAndSetting_NamePromptThenValidate()
        {
            using var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnOutputControl");
            shop.WaitFor("== OutputControl");
            shop.Pocket.Keys("310301");
            // The helmet is added directly, while the ski opens its wizard, which btnRetour leaves
            // without a value.
            shop.WaitFor("Article 310301 ajouté");
            shop.Pocket.Keys("310104");
            shop.WaitFor("button btn1: (1) 10-13 kg");
            shop.Pocket.Tap("btnRetour");
            shop.WaitFor("310104 | Head Kore 87 | SKI | 160");

            // The first line's menu: the helmet goes
            shop.Pocket.Tap("more_vert.png");
            // The first line's more_vert.png icon belongs to the helmet, because it was scanned
            // first.
            shop.WaitFor("Choisissez une action");
            shop.Pocket.Answer("Supprimer cette ligne");
            shop.WaitFor("Voulez-vous supprimer cette ligne ?");
            shop.Pocket.Answer("Supprimer");
            // WaitFor can only wait for text to appear, so a line's removal needs WaitUntil.
            shop.WaitUntil(s => !s.Contains("310301 | Giro Launch"), "the helmet's line gone");
            // Then the ski, still without setting
            shop.Pocket.Tap("more_vert.png");
            shop.WaitFor("Faire le réglage de l'article");
            shop.Pocket.Answer("Faire le réglage de l'article");
            // the page shows the previous wizard under the loading until the item's wizard arrives
            SpinWait.SpinUntil(() => shop.Pocket.IsLoading, Shop.Timeout);
            // Waiting first for IsLoading keeps this WaitFor from matching the previous wizard's
            // button before the item's own wizard has arrived.
            shop.WaitFor("button btn1: (1) 10-13 kg");
            shop.Pocket.Type("tbxRegMan", "6.5");
            // The manual value 6.5 is shown on the line as 6½.
            shop.WaitFor("310104 | Head Kore 87 | SKI | 160 | 6½");

            shop.Pocket.Tap("ValidateButton");
            // No customer name was set, so validating first asks for a first name to give the
            // items.
            shop.WaitFor("Entrer un prénom client pour les articles :");
            shop.Pocket.Answer("Paul");

            Assert.Contains("Pointage de sortie validé", shop.WaitFor("== MainMenu"));
        }

        [Fact]
        public void OutputControl_BackWithItems_DeletesTheSheetAfterConfirm()
        {
            using var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnOutputControl");
            shop.WaitFor("== OutputControl");
            shop.Pocket.Tap("CustomerNameButton");
            shop.Pocket.Answer("Lucie");
            // The name is set before scanning, so the scanned item's row carries it.
            shop.WaitFor("button CustomerNameButton: Lucie");
            shop.Pocket.Keys("310204");
            shop.WaitFor("310204 | Head Edge | CHAUSS | 39 | Lucie");

            // Cancelling with an item on the sheet asks whether to delete the sheet.
            shop.Pocket.Tap("btnCancelBack");
            shop.WaitFor("Une fiche skiman est en cours de création");
            shop.Pocket.Answer("Supprimer");

            Assert.Contains("Fiche skiman supprimée", shop.WaitFor("== MainMenu"));
        }

        [Fact]
        public void Forecast_FromTheLineMenuAndMainMenu1_DayDetailWithPreviousAndNext()
        {
            using var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnOutputControl");
            shop.WaitFor("== OutputControl");
            shop.Pocket.Keys("310105");
            shop.WaitFor("button btn1: (1) 10-13 kg");
            shop.Pocket.Tap("btnRetour");
            shop.WaitFor("310105 | Atomic Redster");
            shop.Pocket.Tap("more_vert.png");
            shop.WaitFor("Afficher planning catégorie article");
            shop.Pocket.Answer("Afficher planning catégorie article");

            var sScreen = shop.WaitFor("label: Planning 30jrs catégorie SKI et taille 160");
            // Row [1] is tomorrow's date, as Day(1) builds it.
            Assert.Contains("[1] " + Day(1) + " | 2 | 0", sScreen);
            shop.Pocket.Select("1", "ItemModelCollection");
            sScreen = shop.WaitFor("popup ItmCategForecastDetailPopup");
            Assert.Contains("Détails du " + Day(1), sScreen);
            Assert.Contains("14h-16h | 1 | 0", sScreen);
            // The > button moves the detail popup to the following day.
            shop.Pocket.Tap(">");
            shop.WaitFor("Détails du " + Day(2));
            // Back closes the popup before anything else, so the page is still the forecast when
            // btnCancelBack is tapped.
            shop.Pocket.Back();
            shop.WaitUntil(s => !s.Contains("popup "), "the popup closed");
            shop.Pocket.Tap("btnCancelBack");
            shop.WaitFor("== OutputControl");
            shop.Pocket.Tap("btnCancelBack");
            // The output control still holds the ski, so leaving asks to delete the sheet.
            shop.Pocket.Answer("Supprimer");

            shop.WaitFor("== MainMenu");
            shop.Pocket.Tap("btnMainMenu1");
            shop.Pocket.Tap("btnItmCategForecast");
            shop.WaitFor("== ItmCategForecastPage");
            shop.Pocket.Keys("310501");
            // The forecast page opened from the main menu takes its category and size from the
            // scanned item.
            shop.WaitFor("label: Planning 30jrs catégorie SNOW et taille 155");
        }

        [Fact]
        public void CustomerDetails_WebBooking_ImportedThenItsLinesOpen()
        {
            using var shop = OpenWelcome();
            shop.Pocket.Type("inputItemEntry", "emma.leroy@example.fr");
            shop.WaitFor("Aucun résultat dans Ellevik");
            shop.Pocket.Tap("btnExtendResearch");
            shop.WaitFor("WEB-7001 | Emma LEROY");
            // Select with the list id picks the web booking row in lvBookingCustomer.
            shop.Pocket.Select("WEB-7001", "lvBookingCustomer");
            shop.WaitFor("entry surnameEntry: LEROY");

            shop.Pocket.Tap("btnValid");

            // Validating imports the web booking and opens its lines; waiting for the second line
            // makes sure the lines have arrived.
            var sScreen = shop.WaitFor("[1] 2:CHAUSS>LEROY Emma | 39");
            Assert.StartsWith("== BookingDetails", sScreen);
            Assert.Contains("Réservation importée depuis ellevikResa et données client sauvegardées", sScreen);
        }

        #endregion

        #region Rules and error paths

        [Fact]
        public void Welcome_EmptySearch_AsksWhatToType()
        {
            using var shop = OpenWelcome();

            shop.Pocket.Type("inputItemEntry", "");

            // An empty search sends nothing to the server and only shows this orange prompt.
            shop.WaitFor("toast (orange): Saisir un nom, un email, un téléphone ou un numéro de réservation");
        }

        [Fact]
        public void Serve_FarStartAbandoned_OutBookingRefused_ExpiredWarned_ImportedWebBookingServedLocally()
        {
            using var shop = OpenWelcome();
            shop.Pocket.Type("inputItemEntry", "lambert");
            shop.WaitFor("RC26-1060");
            shop.Pocket.Select("RC26-1060");
            // A start date 20 days ahead counts as far, so the popup asks first; btnCancel
            // abandons the booking.
            Assert.Contains("label lblStartingDate: " + Day(20), shop.WaitFor("La date de début de la réservation est lointaine !"));
            shop.Pocket.Tap("btnCancel");
            shop.WaitFor("Abandon de la réservartion");

            shop.Pocket.Type("inputItemEntry", "faure");
            shop.WaitFor("RC26-1025");
            shop.Pocket.Select("RC26-1025");
            // A booking already taken out is refused, and the app stays on the welcome page.
            Assert.StartsWith("== WelcomeCustomer", shop.WaitFor("toast (orange): La réservation 1025 est déjà sortie"));
            shop.Pocket.Select("RC26-1030");
            // An expired booking still opens its details, with a warning.
            Assert.StartsWith("== wCustomerDetails", shop.WaitFor("Attention : la réservation sélectionnée est périmée !"));

            shop.Pocket.Back();
            shop.WaitFor("== WelcomeCustomer");
            shop.Pocket.Type("inputItemEntry", "garnier");
            shop.WaitFor("[1] Luc GARNIER");
            shop.Pocket.Tap("btnExtendResearch");
            shop.WaitFor("1 réservation(s) web");
            shop.Pocket.Select("WEB-7002", "lvBookingCustomer");
            // A web booking that was already imported is served from its local copy, so validating
            // opens its lines.
            shop.WaitFor("Cette résa est déjà importée sur Ellevik !");
            shop.Pocket.Tap("btnValid");
            Assert.StartsWith("== BookingDetails", shop.WaitFor("[0] 1:SKI>GARNIER Luc | 170"));
        }

        [Fact]
        public void CustomerDetails_EmptyNameAndBadEmailRefused_ForeignZipTakesATypedCity()
        {
            using var shop = OpenWelcome();
            shop.Pocket.Tap("btnAddCustomer");
            shop.WaitFor("== wCustomerDetails");

            shop.Pocket.Tap("btnValid");
            // Validating with both names empty is refused before any other field is checked.
            shop.WaitFor("Le nom et le prénom du client sont vides");
            shop.Pocket.Type("surnameEntry", "peeters");
            shop.Pocket.Type("nameEntry", "jan");
            shop.Pocket.Type("emailEntry", "jan.peeters@example");
            shop.Pocket.Tap("btnValid");
            // An email without a dot after the @ is refused, and the app stays on the details
            // page.
            Assert.StartsWith("== wCustomerDetails", shop.WaitFor("Format de l'email incorrect"));

            shop.Pocket.Type("emailEntry", "jan.peeters@example.be");
            shop.Pocket.Type("countryEntry", "Belgique");
            shop.Pocket.Type("zipCodeEntry", "1000");
            // A foreign zip code gives a free text city entry instead of the picker.
            Assert.DoesNotContain("picker cityPicker", shop.WaitFor("entry cityEntry"));
            shop.Pocket.Type("cityEntry", "Bruxelles");
            shop.Pocket.Tap("btnValid");
            Assert.Contains("button CustomerNameButton: Jan", shop.WaitFor("== OutputControl"));
        }

        [Fact]
        public void BookingDetails_RefusedScansAndExtraBeforeAnyLink_LinkedLineCleared()
        {
            using var shop = OpenBooking("1042");
            shop.Pocket.Tap("AddExtraItemButton");
            // An extra item needs the skiman sheet that the first link creates, so before any link
            // it is refused.
            shop.WaitFor("Fiche skiman inexistante");

            shop.Pocket.Keys("310202");
            // The scans are refused in turn for the wrong category for the line, for a scrapped
            // item, for an unknown code and for an item out on another sheet.
            shop.WaitFor("L'article 310202 (CHAUSS) ne correspond pas à la catégorie SKI");
            shop.Pocket.Keys("310106");
            shop.WaitFor("L'article 310106 est au rebut");
            shop.Pocket.Keys("999999");
            shop.WaitFor("Article 999999 inconnu");
            shop.Pocket.Tap("2:CHAUSS>GIRARD Julien");
            shop.Pocket.Keys("310203");
            shop.WaitFor("L'article 310203 est déjà sorti sur la fiche skiman FS0001");
            // The WaitFor above has already settled the app, so Screen() is read directly: the
            // refused scan left the line unlinked.
            Assert.Contains("[1] 2:CHAUSS>GIRARD Julien | 43 | @B1 6 j", shop.Pocket.Screen());

            shop.Pocket.Keys("310201");
            shop.WaitFor("| 43 | 310201");
            shop.Pocket.Tap("2:CHAUSS>GIRARD Julien");
            // Tapping a linked line offers to clear its item, and Effacer returns the line to its
            // unlinked text.
            shop.WaitFor("Voulez-vous effacer l'article lié à cette ligne ?");
            shop.Pocket.Answer("Effacer");
            shop.WaitFor("[1] 2:CHAUSS>GIRARD Julien | 43 | @B1 6 j");
        }

        [Fact]
        public void OutputControl_UnknownOutScrappedRefused_ServiceWarned_OnlyBanalisedTwice()
        {
            using var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnOutputControl");
            shop.WaitFor("== OutputControl");
            shop.Pocket.Tap("ValidateButton");
            // Validating an empty output control cancels it and returns to the main menu.
            Assert.StartsWith("== MainMenu", shop.WaitFor("Aucun article : pointage de sortie annulé"));
            shop.Pocket.Tap("btnOutputControl");
            shop.WaitFor("== OutputControl");

            shop.Pocket.Keys("999999");
            shop.WaitFor("toast (red): Article 999999 inconnu");
            shop.Pocket.Keys("310203");
            shop.WaitFor("toast (red): L'article 310203 est déjà sorti sur la fiche skiman FS0001");
            shop.Pocket.Keys("310106");
            shop.WaitFor("toast (red): L'article 310106 est au rebut");
            shop.Pocket.Keys("310202");
            // The maintenance warning is only orange, so the item is still added, which the next
            // scan of the same code proves.
            shop.WaitFor("toast (orange): L'article 310202 doit passer à l'entretien : semelles à contrôler");
            shop.Pocket.Keys("310202");
            shop.WaitFor("L'article 310202 est déjà sorti sur la fiche skiman FS0003");
            shop.Pocket.Keys("310401");
            shop.WaitFor("Article 310401 ajouté");
            shop.Pocket.Keys("310401");

            var sScreen = shop.WaitFor("list controlledItemListView: 4 rows");
            Assert.Contains("[2] 310401 | Leki Spark", sScreen);
            // Only this item may appear twice, filling both rows [2] and [3].
            Assert.Contains("[3] 310401 | Leki Spark", sScreen);
        }

        [Fact]
        public void Setting_ManualValueNotANumberOrOutOfRange_WizardWithoutValue()
        {
            using var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnOutputControl");
            shop.WaitFor("== OutputControl");
            shop.Pocket.Keys("310103");
            shop.WaitFor("button btn1: (1) 10-13 kg");

            shop.Pocket.Type("tbxRegMan", "abc");
            shop.WaitFor("Le réglage doit être un nombre.");
            shop.Pocket.Answer("OK");
            shop.Pocket.Type("tbxRegMan", "25");
            // A manual value must be a number between 0 and 20; each refusal is an alert closed
            // with OK.
            shop.WaitFor("Réglage 25 hors des valeurs possibles (0 à 20)");
            shop.Pocket.Answer("OK");

            // 10-13 kg with a 331 mm sole: the table has no value
            ToSkierType(shop);
            shop.Pocket.Tap("btnDebutant");
            // No table value exists for these answers, so the app says so and returns to output
            // control with no value on the line.
            shop.WaitFor("Il n'y a aucune correspondance pour ce réglage");
            shop.Pocket.Answer("Ok");

            var sScreen = shop.WaitFor("== OutputControl");
            // The row ends with its menu icon and has no value after the size.
            Assert.Contains("310103 | Rossignol Experience Jr | SKI | 150 (more_vert.png)", sScreen);
        }

        [Fact]
        public void Setting_LastStepExchangeFailed_TheStepIsTakenAgain()
        {
            using var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnOutputControl");
            shop.WaitFor("== OutputControl");
            shop.Pocket.Keys("310103");
            shop.WaitFor("button btn1: (1) 10-13 kg");
            ToSkierType(shop);

            // Stopping the server makes the last step's exchange fail, raising an alert.
            shop.Server.Stop();
            shop.Pocket.Tap("btnDebutant");
            shop.WaitFor("alert \"Exception levée\"");
            shop.Pocket.Answer("OK");
            shop.Pocket.Tap("btnDebutant");

            // A second try fails again on the wizard page itself, which shows that the failed step
            // stayed open, and Pocket.Errors records nothing.
            Assert.StartsWith("== wReglages", shop.WaitFor("alert \"Exception levée\""));
            Assert.Empty(shop.Pocket.Errors);
        }

        [Fact]
        public void Forecast_UnknownItem_ShowsEllevikError()
        {
            using var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnMainMenu1");
            shop.Pocket.Tap("btnItmCategForecast");
            shop.WaitFor("== ItmCategForecastPage");

            shop.Pocket.Keys("999999");

            // The red toast for an unknown item shows the server's error code.
            shop.WaitFor("toast (red): Article 999999 inconnu. Code Erreur : -1");
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Walks the setting wizard of 310103 (10-13 kg, 331 mm sole) to its last step.
        /// </summary>
        static void ToSkierType(Shop shop)
        {
            // The button numbers are this item's answers, and each step title is awaited so the
            // next tap lands on that step.
            shop.Pocket.Tap("btn1");
            shop.WaitFor("Taille du skieur");
            shop.Pocket.Tap("btn1");
            shop.WaitFor("Âge du skieur");
            shop.Pocket.Tap("btn2");
            shop.WaitFor("Longueur de semelle");
            shop.Pocket.Tap("btn7");
            shop.WaitFor("Type de skieur");
        }

        /// <summary>
        /// The connected app on the welcome page.
        /// </summary>
        static Shop OpenWelcome()
        {
            var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnWelcome");
            shop.WaitFor("== WelcomeCustomer");
            return shop;
        }

        /// <summary>
        /// The connected app on the check-out of a booking of the shop, through its customer's details.
        /// </summary>
        static Shop OpenBooking(string sCode)
        {
            var shop = OpenWelcome();
            shop.Pocket.Type("inputItemEntry", sCode);
            // Searching by booking number shows a found message, and row 0 of lvBookingCustomer is
            // that booking.
            shop.WaitFor("Réservation " + sCode + " trouvée");
            shop.Pocket.Select("0", "lvBookingCustomer");
            shop.WaitFor("== wCustomerDetails");
            shop.Pocket.Tap("btnValid");
            // Both the page and its first line are required, so callers start with the lines
            // already listed.
            shop.WaitUntil(s => s.StartsWith("== BookingDetails") && s.Contains("[0] 1:"), "the booking's lines");
            return shop;
        }

        /// <summary>
        /// A day of the forecast, counted from today.
        /// </summary>
        static string Day(int iDay)
        {
            // In the format, the slash stands for the current culture's date separator, and
            // AddDays carries over month and year ends.
            return DateTime.Today.AddDays(iDay).ToString("dd/MM/yyyy");
        }

        #endregion
    }
}
