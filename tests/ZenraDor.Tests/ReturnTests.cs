/*
 * Drives the pocket app's return control and exchange pages from the main menu and checks the
 * screen text after each scan, camera read, typed code or dialog answer. Each test gets its own
 * connected Shop from OpenPage. Row pulls one numbered row out of a snapshot so a test can check
 * how it starts and its trailing background colour. The local WaitFor polls a second Pocket
 * started outside the Shop, which one test uses to change a sheet between the first pocket's
 * lookup and its choice. Returned items are inserted at the top of controlledItemListView, so each
 * new return moves earlier rows down by one.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZenraDor.Device;

namespace ZenraDor.Tests
{
    /// <summary>
    /// Returns and exchanges of rented items: Pointage Retour and Echange rapide, from the main menu.
    /// </summary>
    public class ReturnTests
    {
        #region Return control
        [Fact]
        public void Return_ByScanCameraAndTyping_AddsTheRowsWithTheirColour()
        {
            using var shop = OpenPage("btnReturnControl", "== ReturnControl");

            // Scan: the only item of a paid sheet, all returned: green
            shop.Pocket.Keys("2000000100067");
            // Row gives the trimmed line of row 1. StartsWith checks the code, label, customer and
            // the two counts, and EndsWith checks the background colour that closes the line.
            var sRow = Row(shop.WaitFor("toast (green): Article SJ1101 retourné"), 1);
            Assert.StartsWith("[1] SJ1101 | Rossignol Hero Jr | PETIT Claire | 0 | 1 ", sRow);
            Assert.EndsWith(" (green)", sRow);

            // Camera: the only item of an unpaid sheet: red
            shop.Pocket.Tap("StartCameraButton");
            // The camera opens the ZXing scanner page, which must be up before Pocket.Camera feeds
            // it a code; the row then appears on the return list as for a scan.
            shop.WaitFor("== ZXingScannerPage");
            shop.Pocket.Camera("2000000100142");
            sRow = Row(shop.WaitFor("toast (green): Article LU6001 retourné"), 1);
            Assert.StartsWith("[1] LU6001 | Luge Hamax | ROUX Marc | 0 | 0 ", sRow);
            Assert.EndsWith(" (red)", sRow);

            // Typing: a sheet with a comment, items left: the comment, then a white row
            shop.Pocket.Tap("ChangeScanModeButton");
            shop.WaitFor("entry inputItemEntry: (Code produit)");
            // A sheet with an item comment shows that comment in an alert, and the row is added
            // only after the alert is answered.
            shop.Pocket.Type("inputItemEntry", "2000000100029");
            shop.WaitFor("dialog alert \"Commentaire sur l'article\": Carres abîmées sur le ski de Sophie, à facturer");
            shop.Pocket.Answer("ok");
            var sScreen = shop.WaitFor("[1] SK1002 | Salomon QST 92 | MARTIN Sophie | 3 | 2 ");
            Assert.EndsWith(" (#FFFFFF)", Row(sScreen, 1));
            // Three returns so far, newest first: SK1002 at [1], LU6001 at [2] and the first
            // return, SJ1101, at [3].
            Assert.StartsWith("[3] SJ1101", Row(sScreen, 3));
        }

        [Fact]
        public void Return_ItemOnTwoSheets_ReturnsItOnTheSheetPicked()
        {
            using var shop = OpenPage("btnReturnControl", "== ReturnControl");

            shop.Pocket.Keys("2000000100074");
            // An item out on two sheets opens ListEntitySelector, numbered from [0] with one line
            // per sheet, and Select picks a sheet by the customer's name.
            var sScreen = shop.WaitFor("== ListEntitySelector");
            Assert.Contains("label: Liste de feuille de location", sScreen);
            Assert.Contains("[0] M. DUPONT Jean Lucas", sScreen);
            Assert.Contains("[1] M. BERNARD Paul Paul", sScreen);

            shop.Pocket.Select("BERNARD");

            sScreen = shop.WaitFor("[1] SK1003 | Dynastar Speed 4x4 | BERNARD Paul | 2 | 0");
            Assert.StartsWith("== ReturnControl", sScreen);
            // The return on BERNARD's sheet also brings the server's service warning as an orange
            // toast.
            Assert.Contains("toast (orange): Article à passer en entretien : affûtage", sScreen);

            // Only the other sheet holds it out now
            shop.Pocket.Keys("2000000100074");
            // No selector is expected this time: the row for DUPONT's sheet appears directly.
            shop.WaitFor("[1] SK1003 | Dynastar Speed 4x4 | DUPONT Jean | 3 | 4");
        }

        [Fact]
        public void Return_RowMenu_ShowsDetailsAndPostItAndCancelsTheReturn()
        {
            using var shop = OpenPage("btnReturnControl", "== ReturnControl");
            shop.Pocket.Keys("2000000100043");
            shop.WaitFor("dialog alert \"Commentaire sur l'article\"");
            shop.Pocket.Answer("ok");
            shop.WaitFor("[1] CH2002 | Salomon S/Pro 90 | MARTIN Sophie | 3 | 2");

            // more_vert.png is the row's menu icon. Each action closes the action sheet, so the
            // icon is tapped again before each action.
            shop.Pocket.Tap("more_vert.png");
            shop.WaitFor("dialog actionsheet \"Choisissez une action\":  [Annuler le retour de l'article] [Afficher détails] [Afficher le Post it de la FL] [Retour]");
            shop.Pocket.Answer("Afficher détails");
            var sScreen = shop.WaitFor("dialog alert \"Détails\"");
            Assert.Contains("Carres abîmées sur le ski de Sophie, à facturer", sScreen);
            // Replace removes carriage returns so the check on the alert's \n-separated list of
            // unreturned items holds whatever newline the alert text uses.
            Assert.Contains("Articles non retournés : \nSophie SK1002 SKI\nHugo BA5001 BATON\nHugo SJ1102 SKIJ", sScreen.Replace("\r", ""));
            shop.Pocket.Answer("ok");

            shop.Pocket.Tap("more_vert.png");
            shop.WaitFor("dialog actionsheet");
            shop.Pocket.Answer("Afficher le Post it de la FL");
            shop.WaitFor("\"Post It\": Prolongation de 2 jours demandée");
            shop.Pocket.Answer("ok");

            shop.Pocket.Tap("more_vert.png");
            shop.WaitFor("dialog actionsheet");
            shop.Pocket.Answer("Annuler le retour de l'article");
            shop.WaitFor("dialog confirm \"Pointage de retour\": Voulez-vous annuler ce retour ?");
            shop.Pocket.Answer("Annuler ce retour");
            // Confirming records the item as out again and removes its row, leaving the same "1
            // rows" count the list shows with no return.
            sScreen = shop.WaitFor("toast (green): Retour annulé : l'article CH2002 est enregistré comme sorti");
            Assert.Contains("list controlledItemListView: 1 rows", sScreen);

            // The item is out again: it can be returned again
            shop.Pocket.Keys("2000000100043");
            shop.WaitFor("dialog alert \"Commentaire sur l'article\"");
            shop.Pocket.Answer("ok");
            shop.WaitFor("[1] CH2002 | Salomon S/Pro 90 | MARTIN Sophie | 3 | 2");
        }

        [Fact]
        public void Return_UnknownOrNotRentedItem_ShowsTheServerError()
        {
            using var shop = OpenPage("btnReturnControl", "== ReturnControl");

            shop.Pocket.Keys("2000000999999");
            // Return errors carry the server's code: 1 for an unknown item and 2 for an item out
            // on no sheet. Neither error adds a row.
            shop.WaitFor("toast (red): L'article 2000000999999 n'existe pas : Code 1");

            shop.Pocket.Keys("2000000100081");
            var sScreen = shop.WaitFor("toast (red): L'article 2000000100081 n'est sorti sur aucune fiche de location : Code 2");
            Assert.Contains("list controlledItemListView: 1 rows", sScreen);
        }

        [Fact]
        public void Return_SheetPickedAfterAnotherPocketReturnedTheItemThere_ShowsTheServerError()
        {
            using var shop = OpenPage("btnReturnControl", "== ReturnControl");
            shop.Pocket.Keys("2000000100074");
            shop.WaitFor("[1] M. BERNARD Paul Paul");

            // A second pocket of the shop returns the item on the first sheet meanwhile
            var other = Pocket.Start(Path.Combine(shop.DataFolder, "..", "other"));
            other.Tap("btnConnection");
            WaitFor(other, "inputIpEntry");
            other.Type("inputIpEntry", Shop.ServerAddress);
            WaitFor(other, "Val Thorens Centre");
            other.Select("Val Thorens Centre");
            WaitFor(other, "L'appareil est connecté");
            other.Tap("btnReturnControl");
            WaitFor(other, "== ReturnControl");
            other.Keys("2000000100074");
            WaitFor(other, "[0] M. DUPONT Jean Lucas");
            other.Select("DUPONT");
            WaitFor(other, "[1] SK1003 | Dynastar Speed 4x4 | DUPONT Jean");

            // The first pocket's selector still lists DUPONT's sheet from before the other return.
            // Picking it now makes the server refuse the return with code 3, and no row is added.
            shop.Pocket.Select("DUPONT");

            var sScreen = shop.WaitFor("toast (red): L'article 2000000100074 n'est pas sorti sur la fiche de location 4101 : Code 3");
            Assert.Contains("list controlledItemListView: 1 rows", sScreen);
        }
        #endregion

        #region Exchange
        [Fact]
        public void Exchange_IncomingThenOutgoing_SwapsTheItemsOnTheSheet()
        {
            using var shop = OpenPage("btnExchange", "== ExchangePage");

            // The first scan fills the incoming side with the sheet's customer and item. A
            // different second scan is taken as the outgoing item and performs the exchange.
            shop.Pocket.Keys("2000000100012");
            var sScreen = shop.WaitFor("label lblCodeBarreEntrant: SK1001");
            Assert.Contains("label lblNomClient: DUPONT", sScreen);
            Assert.Contains("label lblPrenomClient: Jean", sScreen);
            Assert.Contains("label lblLibelleEntrant: Rossignol Experience 80", sScreen);

            shop.Pocket.Keys("2000000100012");
            // Scanning the incoming code again is refused, and the incoming side is kept, since
            // the next different scan completes the exchange.
            shop.WaitFor("toast (red): Les deux codes barres sont identique.");

            shop.Pocket.Keys("2000000100098");
            sScreen = shop.WaitFor("toast (green): Echange réussi. Vous pouvez continuer les échanges.");
            Assert.Contains("label lblCodeBarreSortant: SK1004", sScreen);
            Assert.Contains("label lblTailleSortant: 177", sScreen);

            // The next scan starts a new exchange: the outgoing item is now out on the sheet, the incoming one is not
            shop.Pocket.Keys("2000000100012");
            sScreen = shop.WaitFor("toast (red): L'article 2000000100012 n'est sorti sur aucune fiche de location");
            // The failed scan also clears the finished exchange's outgoing fields.
            Assert.DoesNotContain("lblCodeBarreSortant", sScreen);
            shop.Pocket.Keys("2000000100098");
            // The former outgoing barcode is accepted as incoming, which shows it is now out on
            // the sheet as SK1004.
            shop.WaitFor("label lblCodeBarreEntrant: SK1004");
        }

        [Fact]
        public void Exchange_ItemOnTwoSheets_RefusesTheOpenSheetAndExchangesOnTheOther()
        {
            using var shop = OpenPage("btnExchange", "== ExchangePage");

            shop.Pocket.Keys("2000000100159");
            var sScreen = shop.WaitFor("== ListEntitySelector");
            Assert.Contains("[0] Mme MARTIN Sophie Hugo", sScreen);
            Assert.Contains("[1] M. BERNARD Paul Nina", sScreen);
            shop.Pocket.Select("BERNARD");
            // Picking the sheet that is open on a poste is refused and the page stays on
            // ExchangePage. Scanning the same item again then lets MARTIN's sheet be picked.
            sScreen = shop.WaitFor("toast (red): La fiche de location 4103 est ouverte sur le poste Comptoir ski (P01). Echange impossible");
            Assert.StartsWith("== ExchangePage", sScreen);

            shop.Pocket.Keys("2000000100159");
            shop.WaitFor("== ListEntitySelector");
            shop.Pocket.Select("MARTIN");
            shop.WaitFor("label lblNomClient: MARTIN");

            shop.Pocket.Keys("2000000100081");
            // A category change and the item comment both raise alerts, and the exchange still
            // completes: the snapshot holds both alerts and the success toast together.
            sScreen = shop.WaitFor("dialog alert \"Changement de catégorie\": Ces deux articles ne sont pas de la même catégorie.");
            Assert.Contains("dialog alert \"Informations\": Carres abîmées sur le ski de Sophie, à facturer", sScreen);
            Assert.Contains("toast (green): Echange réussi. Vous pouvez continuer les échanges.", sScreen);
            Assert.Contains("label lblCategorieSortant: SNOW", sScreen);
        }

        [Fact]
        public void Exchange_RefusesAnOpenSheetAnOutItemAndNoChoice()
        {
            using var shop = OpenPage("btnExchange", "== ExchangePage");

            // The item's only sheet is open on a poste
            shop.Pocket.Keys("2000000100128");
            // With a single sheet the check is made at once, with no selector, and no incoming
            // item is set.
            var sScreen = shop.WaitFor("toast (red): La fiche de location 4103 est ouverte sur le poste Comptoir ski (P01). Echange impossible");
            Assert.DoesNotContain("lblCodeBarreEntrant", sScreen);

            // Back on the sheet list: nothing chosen
            shop.Pocket.Keys("2000000100159");
            shop.WaitFor("== ListEntitySelector");
            // Back closes the selector without a pick, which the page reports with an orange toast
            // and no incoming item.
            shop.Pocket.Back();
            sScreen = shop.WaitFor("toast (orange): Aucun éléments n'a été choisi");
            Assert.StartsWith("== ExchangePage", sScreen);
            Assert.DoesNotContain("lblCodeBarreEntrant", sScreen);

            // The outgoing item is already out on another sheet
            shop.Pocket.Keys("2000000100036");
            shop.WaitFor("label lblCodeBarreEntrant: CH2001");
            shop.Pocket.Keys("2000000100043");
            // The refusal comes before any swap, so no outgoing field is shown.
            sScreen = shop.WaitFor("toast (red): L'article 2000000100043 est déjà sorti sur la fiche de location 4102");
            Assert.DoesNotContain("lblCodeBarreSortant", sScreen);
        }

        #endregion

        #region Both pages
        [Fact]
        public void ScanTypingToggleAndBack_OnBothPages()
        {
            using var shop = OpenPage("btnReturnControl", "== ReturnControl");
            shop.Pocket.Tap("ChangeScanModeButton");
            // In typing mode the toggle button shows Barcode.png, the entry appears and the title
            // label is hidden. Tapping the button again brings the label back.
            var sScreen = shop.WaitFor("button ChangeScanModeButton: (Barcode.png)");
            Assert.Contains("entry inputItemEntry: (Code produit)", sScreen);
            Assert.DoesNotContain("label: Pointage de retour", sScreen);
            shop.Pocket.Tap("ChangeScanModeButton");
            shop.WaitFor("label: Pointage de retour");
            // Tapping the title label itself also switches the page to typing.
            shop.Pocket.Tap("Pointage de retour");
            shop.WaitFor("entry inputItemEntry: (Code produit)");
            shop.Pocket.Tap("btnCancelBack");
            shop.WaitFor("== MainMenu");

            shop.Pocket.Tap("btnExchange");
            shop.WaitFor("== ExchangePage");
            shop.Pocket.Tap("ChangeScanModeButton");
            sScreen = shop.WaitFor("button ChangeScanModeButton: (Barcode.png)");
            // The entry placeholder differs by page: "Code produit" on returns and "Code article"
            // on exchanges.
            Assert.Contains("entry inputItemEntry: (Code article)", sScreen);
            shop.Pocket.Type("inputItemEntry", "2000000100012");
            sScreen = shop.WaitFor("label lblCodeBarreEntrant: SK1001");
            // After the typed code is handled, the page is back in scan mode, as the Keyboard.png
            // icon shows.
            Assert.Contains("button ChangeScanModeButton: (Keyboard.png)", sScreen);
            shop.Pocket.Tap("btnCancelBack");
            shop.WaitFor("== MainMenu");
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Opens the shop, connects, and opens a page of the main menu.
        /// </summary>
        static Shop OpenPage(string sButton, string sPage)
        {
            // There is no secondary menu step: sButton is tapped on the main menu right after
            // Connect, and sPage is any text that proves the page is loaded. The caller disposes
            // the returned Shop.
            var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap(sButton);
            shop.WaitFor(sPage);
            return shop;
        }

        /// <summary>
        /// The line of a row of the list shown.
        /// </summary>
        static string Row(string sScreen, int iRow)
        {
            // Lines are split on '\n' and trimmed, which drops any '\r' and the indentation. The
            // trailing space in the prefix keeps "[1] " from matching "[12] ". First throws
            // InvalidOperationException when no such row is shown.
            return sScreen.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith("[" + iRow + "] "));
        }

        /// <summary>
        /// Waits until a second pocket is idle and shows the text.
        /// </summary>
        static string WaitFor(Pocket pocket, string sText)
        {
            // Polls until Shop.Timeout has passed. Each pass reads the screen and then lets
            // WaitIdle wait up to 100 ms, and the screen is returned only when the pocket reports
            // idle and the text read contains sText.
            var end = DateTime.Now + Shop.Timeout;
            while (DateTime.Now < end)
            {
                var sScreen = pocket.Screen();
                if (pocket.WaitIdle(TimeSpan.FromMilliseconds(100)) && sScreen.Contains(sText))
                {
                    return sScreen;
                }
            }
            // On timeout the exception carries the pocket's current screen along with the missing
            // text.
            throw new TimeoutException("Not shown on the other pocket: " + sText + "\n" + pocket.Screen());
        }
        #endregion
    }
}
