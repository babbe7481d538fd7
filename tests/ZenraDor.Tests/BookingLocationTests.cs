/*
 * Drives the booking-location page through the Shop harness. Each test opens a connected app, goes
 * through the first sub-menu to the page, types bar codes with the pocket's keys and waits for the
 * rendered screen text. A booking-item code adds or reselects a row, and a location code attaches
 * a location to the selected row. Assertions read each row's text and background from the screen
 * dump: "green" marks the selected row and "#FFFFFF" an unselected one.
 */
using Xunit;

namespace ZenraDor.Tests
{
    /// <summary>
    /// Where the prepared booking items are put (Autres fonctions, Localisation resa).
    /// </summary>
    public class BookingLocationTests
    {
        /// <summary>
        /// Every test starts here. The last WaitFor, on the header row [0], makes sure the page is
        /// shown before any key input is sent.
        /// </summary>
        static Shop OpenBookingLocation()
        {
            var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnMainMenu1");
            shop.WaitFor("== MainMenu1");
            shop.Pocket.Tap("btnBookingLocation");
            shop.WaitFor("[0] Code résa article | Localisation");
            return shop;
        }

        [Fact]
        public void BookingItemScan_AddsItSelectedOnTop()
        {
            using var shop = OpenBookingLocation();

            // Booking 1042, line 4: a helmet, size S
            shop.Pocket.Keys("2000001042045");

            // WaitFor returns the whole screen text at the moment the toast appears, so the row
            // assertion checks the state of that same snapshot.
            var sScreen = shop.WaitFor("toast (green): Succés ! Code : 1");
            Assert.Contains("[1] CASQUE/S (green)", sScreen);
        }

        [Fact]
        public void KnownItemScannedAgain_MovesToTheTopSelected()
        {
            using var shop = OpenBookingLocation();
            shop.Pocket.Keys("2000001042045");
            shop.WaitFor("[1] CASQUE/S");
            shop.Pocket.Keys("2000001060018");
            shop.WaitFor("[1] SKI/160 (green)");

            shop.Pocket.Keys("2000001042045");

            // Scanning a code already in the list adds no second row. The item moves to index 1
            // and takes the selection away from SKI/160.
            var sScreen = shop.WaitFor("toast (green): Code barre déjà connu");
            Assert.Contains("[1] CASQUE/S (green)", sScreen);
            Assert.Contains("[2] SKI/160 (#FFFFFF)", sScreen);
        }

        [Fact]
        public void LocationScan_LocatesTheSelectedItemThenMovesIt_AndSelectsTheNext()
        {
            using var shop = OpenBookingLocation();
            shop.Pocket.Keys("2000001060018");
            shop.WaitFor("[1] SKI/160");
            shop.Pocket.Keys("2000001042045");
            shop.WaitFor("[1] CASQUE/S (green)");

            // Location B2, then A1 for the same item
            shop.Pocket.Keys("2010000000069");
            // After a location scan the located item is deselected and the next row becomes
            // selected. To give the same item a second location, it must first be selected again
            // by a tap.
            var sScreen = shop.WaitFor("toast (green): Succés ! Code : 2");
            Assert.Contains("[1] CASQUE/S | @B2 (#FFFFFF)", sScreen);
            Assert.Contains("[2] SKI/160 (green)", sScreen);

            shop.Pocket.Select("CASQUE/S");
            shop.WaitFor("[1] CASQUE/S | @B2 (green)");
            shop.Pocket.Keys("2010000000014");
            // A second location for the same item is reported as a move from the old location to
            // the new one.
            Assert.Contains("[1] CASQUE/S | @A1", shop.WaitFor("toast (green): Article déplacé de B2 vers A1. Code : 3"));
        }

        [Fact]
        public void PageOpenedAgain_NoItemSelected_LocationScanAsksForOne()
        {
            using var shop = OpenBookingLocation();
            shop.Pocket.Keys("2000001042045");
            shop.WaitFor("[1] CASQUE/S (green)");
            // Leaving through btnCancelBack and opening the page again drops the selection, so a
            // location scan right after it is refused.
            shop.Pocket.Tap("btnCancelBack");
            shop.WaitFor("== MainMenu1");
            shop.Pocket.Tap("btnBookingLocation");
            shop.WaitFor("[0] Code résa article | Localisation");

            shop.Pocket.Keys("2010000000069");

            shop.WaitFor("toast (red): Veuillez séléctionner un article de résa avant la localisation");
        }

        [Fact]
        public void TapOnARow_SelectsIt_NotTheHeader()
        {
            using var shop = OpenBookingLocation();
            shop.Pocket.Keys("2000001060018");
            shop.WaitFor("[1] SKI/160");
            shop.Pocket.Keys("2000001042045");
            shop.WaitFor("[1] CASQUE/S (green)");

            // A tap on the header row (index 0) selects nothing: the header stays grey (#D3D3D3),
            // and only the tap on SKI/160 changes the selection.
            shop.Pocket.Select("Code résa article");
            shop.Pocket.Select("SKI/160");

            var sScreen = shop.WaitFor("[2] SKI/160 (green)");
            Assert.Contains("[0] Code résa article | Localisation (#D3D3D3)", sScreen);
            Assert.Contains("[1] CASQUE/S (#FFFFFF)", sScreen);
        }

        [Fact]
        public void Errors_LocationWithoutItem_UnknownItem_UnknownCode()
        {
            using var shop = OpenBookingLocation();

            shop.Pocket.Keys("2010000000014");
            shop.WaitFor("toast (red): Veuillez séléctionner un article de résa avant la localisation");

            shop.Pocket.Keys("2000009999996");
            shop.WaitFor("toast (red): L'article de résa 2000009999996 n'existe pas. Code Erreur : -1");

            // This code is neither a booking-item code nor a location code. After all three errors
            // only the header row is left, and it counts as one row.
            shop.Pocket.Keys("12345");
            var sScreen = shop.WaitFor("toast (red): Le code barre fournit ne correspond ni à un code article résa ni à un code de localisation");
            Assert.Contains("list BookingLocationCollection: 1 rows", sScreen);
        }
    }
}
