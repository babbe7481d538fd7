/*
 * Drives the pocket app through the secondary menu against a running server and checks the text
 * rendering of each screen for three pack features. Each test gets its own Shop from OpenPage,
 * which connects, taps btnMainMenu1 and then the feature button, and waits for the page's column
 * header before returning. OpenSheet builds on OpenPage to open one customer's rent sheet from the
 * empty pack list. Input is sent as scans (Keys), typed entries, taps, list picks and dialog
 * answers. Each step waits for an expected fragment of the screen text and then asserts on the
 * snapshot that wait returns, so the expected rows, colours and messages hold only for the test
 * data.
 */
using System;
using System.IO;
using Xunit;

namespace ZenraDor.Tests
{
    /// <summary>
    /// Packs, from the secondary menu (Autres fonctions): FixFinder (the sizes of a pack's items), Saisie Pack Vide
    /// (items put on the empty pack elements of rent sheets) and Pass Feet (a customer's foot scans).
    /// </summary>
    public class PacksTests
    {
        #region Helpers
        /// <summary>
        /// Joins rows with Environment.NewLine so that one Assert.Contains checks that several rows
        /// appear consecutively and in order, as the screen text lays them out line by line.
        /// </summary>
        static string Lines(params string[] lines)
        {
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// The out date and length of a rent sheet as the list shows them.
        /// </summary>
        static string Out(int iDay, int iDays)
        {
            // Builds the "Sortie(j)" cell from an offset in days and a length: Out(1, 3) gives
            // tomorrow's day and month as dd/MM followed by " (3)". The date comes from
            // DateTime.Today at the moment the expected text is built.
            return DateTime.Today.AddDays(iDay).ToString("dd/MM") + " (" + iDays + ")";
        }

        /// <summary>
        /// The feature buttons sit on MainMenu1, so the helper waits for that page before tapping
        /// sButton; sExpected is a header or other text that proves the target page is loaded. The
        /// caller owns and disposes the returned Shop.
        /// </summary>
        static Shop OpenPage(string sButton, string sExpected)
        {
            var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnMainMenu1");
            shop.WaitFor("== MainMenu1");
            shop.Pocket.Tap(sButton);
            shop.WaitFor(sExpected);
            return shop;
        }

        /// <summary>
        /// Opens the empty pack list, picks the row matching sCustomer, and waits for the footer
        /// label naming the customer, which shows that the sheet's pack elements are loaded.
        /// </summary>
        static Shop OpenSheet(string sCustomer, string sFooter)
        {
            var shop = OpenPage("btnAttachEmptyPack", "Nom | Prenom | Pk | Sortie(j) | Pst");
            shop.Pocket.Select(sCustomer);
            shop.WaitFor("label: " + sFooter);
            return shop;
        }
        #endregion

        #region FixFinder
        /// <summary>
        /// Scan mode first, then typing mode: each pack looked up is put on top and highlighted
        /// green, and the earlier pack's rows lose the highlight. The list reports one row more
        /// than the numbered item rows, as the 4 rows for the 3-item pack show.
        /// </summary>
        [Fact]
        public void FixFinder_ScannedThenTypedItem_ShowsItsPackOnTopWithSizesAndSoleLength()
        {
            using var shop = OpenPage("btnSizeItmPack", "Code | Libellé | Taille | Catégorie | Lgs");

            shop.Pocket.Keys("2000000100180");
            var sScreen = shop.WaitFor("list ItemModelCollection: 4 rows");
            Assert.Contains(Lines("  [1] SK1008 | Atomic Redster X7 | 176 | SKI (green)",
                                  "  [2] CH2005 | Lange Shadow 110 | 27.5 | CHAUS | 315 (green)",
                                  "  [3] BA5002 | Bâtons Leki Spitfire | 125 | BATON (green)"), sScreen);

            // Switching to typing shows the inputItemEntry field, which must be present before
            // Type can fill it.
            shop.Pocket.Tap("ChangeScanModeButton");
            shop.WaitFor("entry inputItemEntry");
            shop.Pocket.Type("inputItemEntry", "CH2004");

            // 6 rows is the one extra row, plus the 2 items of the new pack, plus the 3 of the
            // earlier one. SK1008 now sits at [3] with #EEEEEE instead of green.
            sScreen = shop.WaitFor("list ItemModelCollection: 6 rows");
            Assert.Contains(Lines("  [1] SK1007 | Rossignol Nova 6 | 163 | SKI (green)",
                                  "  [2] CH2004 | Salomon Shift 90 W | 24.5 | CHAUS | 285 (green)",
                                  "  [3] SK1008 | Atomic Redster X7 | 176 | SKI (#EEEEEE)"), sScreen);
        }

        [Fact]
        public void FixFinder_PastTheLastGroupKept_TheOldestGroupGoes()
        {
            using var shop = OpenPage("btnSizeItmPack", "Code | Libellé | Taille | Catégorie | Lgs");

            // Two packs in turn: 3 items, then 2
            int iRows = 1;
            // iRows starts at 1 for the list's extra row. Even i scans SK1008 (3 rows) and odd i
            // scans SK1007 (2 rows), so after ten scans iRows is 1 + 5×3 + 5×2 = 26, with ten
            // groups shown.
            for (int i = 0; i < 10; i++)
            {
                shop.Pocket.Keys(i % 2 == 0 ? "SK1008" : "SK1007");
                iRows += i % 2 == 0 ? 3 : 2;
                shop.WaitFor("list ItemModelCollection: " + iRows + " rows");
            }

            // The eleventh group pushes out the first one (3 items) from the bottom
            shop.Pocket.Keys("SK1007");
            // The eleventh group adds 2 rows and the oldest group, the first SK1008 pack, drops 3,
            // giving 26 + 2 − 3 = 25 rows. The bottom rows [23] and [24] are now the first SK1007
            // pack.
            var sScreen = shop.WaitFor("list ItemModelCollection: " + (iRows + 2 - 3) + " rows");
            Assert.Contains(Lines("  [23] SK1007 | Rossignol Nova 6 | 163 | SKI (#FFFFFF)",
                                  "  [24] CH2004 | Salomon Shift 90 W | 24.5 | CHAUS | 285 (#FFFFFF)"), sScreen);
        }

        [Fact]
        public void FixFinder_UnknownOrPacklessItem_ShowsTheServerMessage()
        {
            using var shop = OpenPage("btnSizeItmPack", "Code | Libellé | Taille | Catégorie | Lgs");

            // An unknown code gets the server's red message with error code -1. A known item that
            // was never out in a pack gets an orange message instead.
            shop.Pocket.Keys("2000000999999");
            shop.WaitFor("toast (red): L'article 2000000999999 n'existe pas. Code Erreur : -1");

            shop.Pocket.Keys("SK1004");
            var sScreen = shop.WaitFor("toast (orange): L'article SK1004 n'est sorti dans aucun pack");
            // Neither lookup adds rows, so the list still reports only its single extra row.
            Assert.Contains("list ItemModelCollection: 1 rows", sScreen);
        }
        #endregion

        #region Saisie Pack Vide
        [Fact]
        public void EmptyPacks_ListsTheSheetsWithEmptyPacks_PostItOnTap_Refresh()
        {
            using var shop = OpenPage("btnAttachEmptyPack", "Nom | Prenom | Pk | Sortie(j) | Pst");

            // The poste badges in the colours of the shop's postes: P01, P02, P03
            var sScreen = shop.WaitFor("list ItemModelCollection: 4 rows");
            // Each row ends with the poste badge, written as text colour on badge colour, and then
            // the row background, which alternates #FFFFFF and #EEEEEE. Only LEROUX's sheet
            // carries the post-it icon.
            Assert.Contains(Lines("  [1] CHEVALIER | Anne | 1 | " + Out(0, 2) + " | P02 (#696969 on green) (#FFFFFF)",
                                  "  [2] GAUTHIER | Thomas | 1 | " + Out(1, 3) + " | P03 (#696969 on #FFB6C1) (#EEEEEE)",
                                  "  [3] LEROUX | Julie | 2 | " + Out(0, 6) + " | P01 (#696969 on #ADD8E6) (postitGrey40.png) (#FFFFFF)"), sScreen);

            // Tapping the icon shows the sheet's post-it text in an alert, which must be answered
            // before the list can be used again.
            shop.Pocket.Tap("postitGrey40.png");
            shop.WaitFor("dialog alert \"Post it\": Repasse prendre les skis à 14h");
            shop.Pocket.Answer("ok");

            // The refresh button reloads the list. WaitUntil waits for the alert to be gone so
            // that the snapshot is the list, which still holds the same 4 rows.
            shop.Pocket.Tap("LoadRSWithEmptyPackBtn");
            sScreen = shop.WaitUntil(s => !s.Contains("dialog"), "the list again");
            Assert.Contains("list ItemModelCollection: 4 rows", sScreen);
            Assert.Contains("  [3] LEROUX | Julie | 2 |", sScreen);
        }

        [Fact]
        public void EmptyPacks_InitRefused_GoesBackToTheMenu()
        {
            using var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnMainMenu1");
            shop.WaitFor("== MainMenu1");

            // The server starts again from its data file: it no longer knows the pocket's shop
            shop.Server.Stop();
            // The restart happens after the pocket has connected, so the pocket still uses its
            // shop. The tap that follows triggers the feature's initialisation, which the server
            // now refuses.
            shop.Server.Start(Shop.ServerAddress, Path.Combine(AppContext.BaseDirectory, "Data", "ellevik.xml"));
            shop.Pocket.Tap("btnAttachEmptyPack");

            var sScreen = shop.WaitFor("toast (red): ATTENTION ! Ellevik n'a pas pu initialiser la fonctionnalité");
            // "== MainMenu" followed by a newline matches the main menu title only, not "==
            // MainMenu1", so this checks that the pocket ends on the main menu rather than the
            // secondary menu it was tapped from.
            Assert.StartsWith("== MainMenu" + Environment.NewLine, sScreen);
        }

        [Fact]
        public void PackDetail_ScannedItemsFillTheElementsInTurn_TheLastOneReturnsToTheReloadedList()
        {
            using var shop = OpenSheet("LEROUX", "LEROUX Julie");
            // The first element is selected
            Assert.Contains(Lines("  [1] Léo | CHAUS | 6 | J1 (green)",
                                  "  [2] Léo | SKIJ | 6 | J1 (#FFFFFF)",
                                  "  [3] Julie | CASQ | 6 | J1 (#FFFFFF)"), shop.Pocket.Screen());

            // Each accepted scan writes the item code into the selected element and greys that
            // element (#EEEEEE). It then moves the green selection to the next element.
            shop.Pocket.Keys("2000000100234");
            var sScreen = shop.WaitFor("toast (green): Article CH2007 associé !");
            Assert.Contains(Lines("  [1] Léo | CHAUS | 6 | CH2007 | J1 (#EEEEEE)",
                                  "  [2] Léo | SKIJ | 6 | J1 (green)"), sScreen);

            shop.Pocket.Keys("SJ1104");
            // Item codes sent through Keys are accepted like barcodes, as SJ1104 here fills the
            // second element.
            shop.WaitFor("  [2] Léo | SKIJ | 6 | SJ1104 | J1");

            // Filling the third and last element completes the sheet. The page returns to the
            // empty pack list, reloaded with 3 rows and without LEROUX.
            shop.Pocket.Keys("CQ3002");
            sScreen = shop.WaitFor("toast (green): Tous les packs ont été renseignés.");
            Assert.StartsWith("== AttachEmptyPack" + Environment.NewLine, sScreen);
            Assert.Contains("list ItemModelCollection: 3 rows", sScreen);
            Assert.DoesNotContain("LEROUX", sScreen);
        }

        [Fact]
        public void PackDetail_OpenSheetOrItemAlreadyOut_IsRefused()
        {
            using var shop = OpenSheet("CHEVALIER", "CHEVALIER Anne");

            // While the sheet is open on another poste, the association is refused: the server
            // message names the sheet and the poste, and the element stays empty.
            shop.Pocket.Keys("SB4002");
            var sScreen = shop.WaitFor("toast (red): La fiche de location 4108 est ouverte sur le poste Atelier (P02).");
            Assert.Contains("  [1] Anne | SNOW | 2 | J1", sScreen);

            // btnCancelBack leaves the sheet for the list without changes, so another sheet can be
            // opened in the same Shop.
            shop.Pocket.Tap("btnCancelBack");
            shop.WaitFor("== AttachEmptyPack");
            shop.Pocket.Select("LEROUX");
            shop.WaitFor("label: LEROUX Julie");

            // An item already out on another sheet is refused with error code -4, and the boots
            // element stays empty.
            shop.Pocket.Keys("CH2005");
            sScreen = shop.WaitFor("toast (red): L'article CH2005 est déjà sorti sur la fiche de location 4109. Code Erreur : -4");
            Assert.Contains("  [1] Léo | CHAUS | 6 | J1", sScreen);
        }

        [Fact]
        public void PackDetail_OtherCategory_AttachesOnlyIfConfirmed_AndShowsTheItemsWarning()
        {
            using var shop = OpenSheet("GAUTHIER", "GAUTHIER Thomas");

            // A ski on the boots element: cancelled, then confirmed
            shop.Pocket.Keys("SK1009");
            // A category mismatch asks for confirmation, and the dialog offers two answers.
            // "Annuler association" leaves the element empty, as the next assertion shows.
            shop.WaitFor("dialog confirm \"ATTENTION Catégorie differente\": L'article SK1009 est de catégorie SKI, l'élément du pack attend la catégorie CHAUS. Voulez vous quand même faire l'association ?");
            shop.Pocket.Answer("Annuler association");
            Assert.Contains("  [1] Thomas | CHAUS | 3 | J2", shop.WaitUntil(s => !s.Contains("dialog"), "the dialog closed"));

            shop.Pocket.Keys("SK1009");
            shop.WaitFor("dialog confirm");
            shop.Pocket.Answer("Continuez association");
            shop.WaitFor("  [1] Thomas | CHAUS | 3 | SK1009 | J2");

            // An associated element cannot be picked again
            shop.Pocket.Select("1");
            shop.WaitFor("toast (orange): Elément déjà associé avec un article");

            // Boots due for service on the last element: the server's warning with the end of the sheet
            shop.Pocket.Keys("CH2008");
            shop.WaitFor("dialog confirm");
            shop.Pocket.Answer("Continuez association");
            // When the last element is filled, the server's service warning is appended to the
            // completion message and the toast is orange instead of green. The sheet leaves the
            // list as in the LEROUX case.
            var sScreen = shop.WaitFor("toast (orange): Tous les packs ont été renseignés. Article à passer en entretien : semelles à contrôler");
            Assert.DoesNotContain("GAUTHIER", sScreen);
        }
        #endregion

        #region Pass Feet
        [Fact]
        public void PassFeet_CustomerCode_ShowsTheFootScansWithTheirBadges()
        {
            using var shop = OpenPage("btnPassFeet", "Nom | Prenom | ScanFeet");

            shop.Pocket.Keys("C006");

            var sScreen = shop.WaitFor("list ItemModelCollection: 4 rows");
            // One row per scanned family member, ending with a badge whose colours follow its
            // text, as Fin shows on green and Enfant on #1E88E5, and then the alternating row
            // background.
            Assert.Contains(Lines("  [1] LEROUX | Julie | G 24.3 / D 24.6 | Fin (#FFFFFF on green) (#EEEEEE)",
                                  "  [2] LEROUX | Léo | G 21.0 / D 21.2 | Enfant (#FFFFFF on #1E88E5) (#FFFFFF)",
                                  "  [3] LEROUX | Marion | G 19.8 / D 19.9 | Enfant (#FFFFFF on #1E88E5) (#EEEEEE)"), sScreen);
        }

        [Fact]
        public void PassFeet_UnknownOrUnscannedCustomer_ShowsTheServerMessage()
        {
            using var shop = OpenPage("btnPassFeet", "Nom | Prenom | ScanFeet");
            shop.Pocket.Keys("C006");
            shop.WaitFor("list ItemModelCollection: 4 rows");

            shop.Pocket.Keys("C002");
            // A customer without scans clears the previous customer's rows, leaving only the
            // list's single extra row.
            var sScreen = shop.WaitFor("toast (orange): Aucun scan de pied pour le client C002");
            Assert.Contains("list ItemModelCollection: 1 rows", sScreen);

            shop.Pocket.Keys("C999");
            // An unknown customer gets the red server message with error code -1.
            shop.WaitFor("toast (red): Le client C999 n'existe pas. Code Erreur : -1");
        }

        [Fact]
        public void PassFeet_IsOfferedOnlyInACaisseShop()
        {
            using var shop = Shop.Open();
            // Connects to a named shop instead of the default one. In that shop the secondary menu
            // keeps btnSizeItmPack but does not offer btnPassFeet.
            shop.Connect("Val Thorens Caron");

            shop.Pocket.Tap("btnMainMenu1");

            var sScreen = shop.WaitFor("== MainMenu1");
            Assert.Contains("btnSizeItmPack", sScreen);
            Assert.DoesNotContain("btnPassFeet", sScreen);
        }
        #endregion
    }
}
