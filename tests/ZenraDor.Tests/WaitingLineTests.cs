using Xunit;

namespace ZenraDor.Tests
{
    /// <summary>
    /// The shop's waiting line, in the File d'attente mode: customers checked in and out by their booking.
    /// </summary>
    public class WaitingLineTests
    {
        /// <summary>
        /// Switches the pocket to the File d'attente mode, connects it and opens ENTREE or SORTIE.
        /// </summary>
        static Shop OpenWaitingLine(string sButton)
        {
            var shop = Shop.Open();
            // The mode is switched on the About page before connecting. Tapping Skiman turns its
            // button into File.
            shop.Pocket.Tap("btnAbout");
            shop.WaitFor("== About");
            shop.Pocket.Tap("Skiman");
            shop.WaitFor("button: File");
            shop.Pocket.Tap("btnCancelBack");
            // Leaving About in this mode lands on the waiting line menu rather than the main menu.
            shop.WaitFor("== WaitingLineMenu");
            shop.Connect();
            shop.Pocket.Tap(sButton);
            // Waits for the list so that the first scan reaches the opened ENTREE or SORTIE page.
            shop.WaitFor("list controlledItemListView");
            return shop;
        }

        [Fact]
        public void In_BookingScan_AddsTheCustomerWithHisTicketAndWait()
        {
            using var shop = OpenWaitingLine("btnIn");

            // Booking 1042 (Julien Girard) as an EAN13; two customers are ahead of him
            shop.Pocket.Keys("2000000010427");

            var sScreen = shop.WaitFor("toast (green): N°3 (Julien GIRARD) ajouté en file");
            Assert.StartsWith("== WaitingLine: File d'attente : ENTREE", sScreen);
            Assert.Contains("[1] 3 | Julien GIRARD | 6 min (green)", sScreen);
        }

        [Fact]
        public void In_CustomerAlreadyInLine_AddsHisRowAsAWarning()
        {
            using var shop = OpenWaitingLine("btnIn");
            // Switches from scanning to a typed entry, so the plain booking number can be given.
            shop.Pocket.Tap("ChangeScanModeButton");
            shop.WaitFor("entry inputItemEntry");

            shop.Pocket.Type("inputItemEntry", "1043");

            // The orange toast is a warning, not an error: the customer's row is still added with
            // his earlier ticket.
            var sScreen = shop.WaitFor("toast (orange): La réservation 1043 est déjà en file (N°1)");
            Assert.Contains("[1] 1 | Camille MOREL | < 1min (orange)", sScreen);
        }

        [Fact]
        public void Out_BookingScan_TakesTheCustomerOutAtTheTimeOfDay()
        {
            using var shop = OpenWaitingLine("btnOut");

            shop.Pocket.Keys("2000000010502");

            var sScreen = shop.WaitFor("toast (green): N°2 (Lucas FOURNIER) sortie de la file");
            Assert.StartsWith("== WaitingLine: File d'attente : SORTIE", sScreen);
            // The time of day is matched by its shape only, since it changes with every run.
            Assert.Matches(@"\[1\] 2 \| Lucas FOURNIER \| \d\d:\d\d:\d\d \(green\)", sScreen);
        }

        [Fact]
        public void Errors_ShowTheServerMessageAndAddNoRow()
        {
            using var shop = OpenWaitingLine("btnOut");

            // Not in line (1042 has not come in), then no booking of that number
            shop.Pocket.Keys("2000000010427");
            var sScreen = shop.WaitFor("toast (red): La réservation 1042 n'est pas en file d'attente");
            // The row count is the same before and after each error, which shows the failed scan
            // added nothing.
            Assert.Contains("list controlledItemListView: 1 rows", sScreen);

            shop.Pocket.Keys("9999");
            sScreen = shop.WaitFor("toast (red): La réservation 9999 n'existe pas");
            Assert.Contains("list controlledItemListView: 1 rows", sScreen);
        }
    }
}
