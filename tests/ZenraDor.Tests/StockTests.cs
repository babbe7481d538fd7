/*
 * Checks the stock page of the main menu. A product found by hardware scan, typed code, camera or
 * scanner intent shows the shops with stock and sales per colour and size. The tests also cover
 * the same brand and model list, a cell's delivery detail, unknown codes and a scan made while a
 * search runs. OpenStock connects and opens the page for each test, and the assertions use Lines
 * to compare runs of adjacent screen lines, so the order of the labels counts and not only their
 * presence.
 */
using Xunit;

namespace ZenraDor.Tests
{
    /// <summary>
    /// Stock and sales of a product per shop (the Stock page of the main menu).
    /// </summary>
    public class StockTests
    {
        /// <summary>
        /// Joins the expected lines with the platform newline, which separates the screen's lines:
        /// Lines("a", "b") matches only where line b directly follows line a.
        /// </summary>
        static string Lines(params string[] lines)
        {
            return string.Join(System.Environment.NewLine, lines);
        }

        static Shop OpenStock()
        {
            var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnStock");
            // The page is ready once its barcode label shows Stock/Vente, before anything has been
            // scanned.
            shop.WaitFor("label lblCodeBarre: Stock/Vente");
            return shop;
        }

        [Fact]
        public void HardwareScan_ShowsTheShopsAndEachSizeStockAndSales_ScannedColourFirst()
        {
            using var shop = OpenStock();

            shop.Pocket.Keys("3601234000049");

            var sScreen = shop.WaitFor("toast (green): VST-ZIP-H - Veste Zip homme");
            // The shops must come in this order, and each of the first two is followed by its S /
            // V header.
            Assert.Contains(Lines("label: VT1 Val Thorens Centre", "label: S / V", "label: VT2 Val Thorens Caron", "label: S / V", "label: DEP Dépôt Les Menuires"), sScreen);
            // The screen is passed as the message, so a failing check shows what was on it.
            Assert.True(sScreen.IndexOf("label: Bleu") < sScreen.IndexOf("label: Noir"), sScreen);
            // Bleu M: stock/sales in the shop, nothing in VT2, the depot's stock (one price for three shops)
            Assert.Contains(Lines("label: M", "tap: 0 | 2", "label: 0", "label: 0", "label: 2", "label: 0"), sScreen);
        }

        [Fact]
        public void TypedCode_ShowsTheProduct()
        {
            using var shop = OpenStock();
            // The typed-code button shows the tbxCodeBarre entry, which must exist before Type can
            // fill it.
            shop.Pocket.Tap("btnScannerSaisie");
            shop.WaitFor("entry tbxCodeBarre");

            shop.Pocket.Type("tbxCodeBarre", "3601234000117");

            Assert.Contains("label: Rouge", shop.WaitFor("toast (green): VST-ZIP-F - Veste Zip femme"));
        }

        [Fact]
        public void CameraScan_ClosesTheCameraAndShowsTheProduct()
        {
            using var shop = OpenStock();
            shop.Pocket.Tap("btnScannerCamera");
            shop.WaitFor("== ZXingScannerPage");

            shop.Pocket.Camera("3601234000216");

            // The page name wStock shows that the camera page has closed and the result landed
            // back on the stock page.
            Assert.StartsWith("== wStock", shop.WaitFor("toast (green): PNT-EXP - Pantalon Expedition"));
        }

        [Fact]
        public void SameBrandModel_ListsTheProductsOfTheBrandAndModel()
        {
            using var shop = OpenStock();
            shop.Pocket.Keys("3601234000117");
            shop.WaitFor("toast (green): VST-ZIP-F");

            shop.Pocket.Tap("btnProdSameBrandModel");

            // One line a size: the men's jacket in two colours and the women's one, not the trousers of another model
            var sScreen = shop.WaitFor("toast (green): 8 produits");
            // The list holds both colours of the men's jacket and the women's jacket, but the
            // trousers of another model are absent.
            Assert.Contains("label: VST-ZIP-H", sScreen);
            Assert.Contains("label: Veste Zip femme", sScreen);
            Assert.DoesNotContain("PNT-EXP", sScreen);
        }

        [Fact]
        public void TapOnACellToDeliver_ShowsWhatRemainsAndThePriceOfTheShop()
        {
            using var shop = OpenStock();
            shop.Pocket.Keys("3601234000025");
            shop.WaitFor("toast (green): VST-ZIP-H");

            // Noir M in Val Thorens Centre: 3 in stock, 2 to deliver
            shop.Pocket.Tap("3");

            // Tap("3") picks the cell whose text is 3, and the alert it opens is titled with that
            // cell's shop.
            var sScreen = shop.WaitFor("alert \"Val Thorens Centre\"");
            // The blank line separates the two blocks, and the price uses the comma decimal and
            // the euro sign.
            Assert.Contains(Lines("--- Reste à livrer ---", "2", "", "--- Prix vente TTC ---", "249,90€"), sScreen);
            Assert.Contains(Lines("Couleur : Noir", "Taille : M"), sScreen);
        }

        [Fact]
        public void UnknownCode_ShowsTheServerMessageOnlyOnce()
        {
            using var shop = OpenStock();

            shop.Pocket.Keys("3601234999999");

            // Requiring loading: to be gone means the search has ended, so a second message shown
            // after the toast would already be on screen for DoesNotContain.
            var sScreen = shop.WaitUntil(s => s.Contains("toast (orange): Aucun article ne correspond au code barre 3601234999999") && !s.Contains("loading:"), "the message, search ended");
            Assert.DoesNotContain("Aucun produit trouvé.", sScreen);
        }

        [Fact]
        public void ScanWhileASearchRuns_IsIgnored_TheSearchShowsItsProductAloneWithEachShopOnce()
        {
            using var shop = OpenStock();

            shop.Pocket.Intent("3601234000049");
            // This second intent arrives while the first search still runs, and the test expects
            // it to be dropped.
            shop.Pocket.Intent("3601234000216");

            var sScreen = shop.WaitFor("toast (green): VST-ZIP-H - Veste Zip homme");
            Assert.Contains("label lblCodeBarre: 3601234000049", sScreen);
            // Exactly one match shows that the first search did not list its shops twice.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(sScreen, "label: VT1 Val Thorens Centre"));
            Assert.DoesNotContain("PNT-EXP", sScreen);
        }
    }
}
