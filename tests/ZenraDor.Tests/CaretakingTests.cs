/*
 * Checks the caretaking page, where a scanned item code is looked up and listed with the customer,
 * first name and shop it is rented to, or with a status when it is not rented. OpenCaretaking
 * connects, goes through the first sub-menu and waits for the header row before any input. Items
 * come in by key input or, after switching the scan mode, by typing into the entry field. The
 * newest row is always at index 1.
 */
using Xunit;

namespace ZenraDor.Tests
{
    /// <summary>
    /// Caretaking (Autres fonctions, Gardiennage): whose is an item left in the shop's care.
    /// </summary>
    public class CaretakingTests
    {
        static Shop OpenCaretaking()
        {
            var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnMainMenu1");
            shop.WaitFor("== MainMenu1");
            shop.Pocket.Tap("btnCaretaking");
            shop.WaitFor("[0] Code | Client | Prenom | Mag");
            return shop;
        }

        [Fact]
        public void RentedItem_ShowsItsCustomerAndShop_DetailsOnTap()
        {
            using var shop = OpenCaretaking();

            shop.Pocket.Keys("CH7101");

            var sScreen = shop.WaitFor("toast (green): Article loué à Pierre DURAND");
            Assert.Contains("[1] CH7101 | DURAND | Tom | VT1", sScreen);

            // Tapping a row opens its detail text. The expected block is joined with the
            // platform's newline so that it matches the screen dump line for line.
            shop.Pocket.Select("CH7101");
            var n = System.Environment.NewLine;
            sScreen = shop.WaitFor("Détails de l'article CH7101");
            Assert.Contains(string.Join(n, "Sortie : Le 08/12/2026 à 09:30", "Retour : Le 14/12/2026 à 18:00", "Total jrs loué : 6", "",
                "Libellé : Lange RX 100", "Catégorie : CHAUS", "Taille : 27.5", "", "Code FL : FL5101", "Provenant d'une résa", "Client : DURAND Pierre"), sScreen);
        }

        [Fact]
        public void NotRentedBadlyReturnedAndBanalisedItems_AreListedWithAWarning()
        {
            using var shop = OpenCaretaking();
            shop.Pocket.Tap("ChangeScanModeButton");
            shop.WaitFor("entry inputItemEntry");

            shop.Pocket.Type("inputItemEntry", "SK7003");
            shop.WaitFor("toast (orange): L'article SK7003 n'est pas loué");

            // A badly returned item first shows an alert. It must be answered with "ok" before its
            // toast appears and its row is added.
            shop.Pocket.Keys("SB7201");
            shop.WaitFor("Article mal retourné");
            shop.Pocket.Answer("ok");
            shop.WaitFor("toast (orange): L'article SB7201 est mal retourné sur la fiche FL5102");

            shop.Pocket.Keys("BA7301");
            var sScreen = shop.WaitFor("toast (orange): L'article BA7301 est banalisé");
            // Rows are listed newest first, so the last scanned item is at index 1 and the first
            // one at index 3.
            Assert.Contains("[1] BA7301 | Banalisé", sScreen);
            Assert.Contains("[2] SB7201 | Mal retourné", sScreen);
            Assert.Contains("[3] SK7003 | Non loué", sScreen);
        }

        [Fact]
        public void TapOnTheHeader_ShowsNoDetail()
        {
            using var shop = OpenCaretaking();
            shop.Pocket.Keys("SK7002");
            shop.WaitFor("[1] SK7002 | LEFEBVRE | Julie | VT2");

            shop.Pocket.Select("Code | Client");

            // A WaitUntil condition that is always true just takes the next screen after the tap,
            // which is then checked for the absence of any detail page.
            Assert.DoesNotContain("Détails de l'article", shop.WaitUntil(s => true, "the tap handled"));
        }

        [Fact]
        public void UnknownItem_ShowsTheErrorAndAddsNoRow()
        {
            using var shop = OpenCaretaking();

            shop.Pocket.Keys("XX0000");

            var sScreen = shop.WaitFor("toast (red): L'article XX0000 n'existe pas. Code Erreur : -1");
            // The header counts as a row, so one row means no item was added.
            Assert.Contains("list ItemModelCollection: 1 rows", sScreen);
        }

        [Fact]
        public void Back_ClearsTheList()
        {
            using var shop = OpenCaretaking();
            shop.Pocket.Keys("SK7001");
            shop.WaitFor("[1] SK7001");

            // Going back and opening the page again shows only the header row: the list is not
            // kept between visits.
            shop.Pocket.Tap("btnCancelBack");
            shop.WaitFor("== MainMenu1");
            shop.Pocket.Tap("btnCaretaking");

            Assert.Contains("list ItemModelCollection: 1 rows", shop.WaitFor("[0] Code | Client | Prenom | Mag"));
        }
    }
}
