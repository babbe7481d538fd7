/*
 * Checks the app right after it starts, and how input from the hardware keys, a scanner intent and
 * the camera reaches the page on screen. Each test opens its own Shop with using var, so the
 * server runs on a fresh copy of its data file and the app on an empty data folder, and both are
 * stopped and deleted when the test ends. Tests drive the device through Pocket and then read the
 * screen text that WaitFor returns, whose first line names the page shown.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace ZenraDor.Tests
{
    /// <summary>
    /// The app started from MainActivity on the device, and the phone's input reaching it.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void Start_ShowsTheMainMenuOfTheSavedModeNotConnected()
        {
            // Open returns once any page is shown; Connect is never called, so the app has no
            // server.
            using var shop = Shop.Open();

            var sScreen = shop.WaitFor("title bar: Aucun serveur actif");

            // StartsWith checks the page, because the screen text begins with the page line.
            Assert.StartsWith("== MainMenu", sScreen);
            Assert.Contains("button btnWelcome: Accueil client", sScreen);
        }

        [Fact]
        public void HardwareScan_OfAFollowingCard_OpensTheOutputControlWithIt()
        {
            using var shop = Shop.Open();
            // Without Connect the main menu refuses scans with a red toast, as a later test shows.
            shop.Connect();

            shop.Pocket.Keys("2020000000011");

            Assert.StartsWith("== OutputControl", shop.WaitFor("Carte suiveuse 2020000000011 associée"));
        }

        [Fact]
        public void HardwareScan_ShiftedLaterCharacter_KeepsTheLeadingDigit()
        {
            using var shop = Shop.Open();
            shop.Connect();

            shop.Pocket.Keys("1234A");

            // The trailing NewLine makes the match end with the value, so a longer entry such as
            // 1234AB would not pass.
            Assert.StartsWith("== WelcomeCustomer", shop.WaitFor("entry inputItemEntry: 1234A" + Environment.NewLine));
        }

        [Fact]
        public void HardwareScan_OnlyThePageShownTakesIt_AndTheMenuWithoutServerRefusesIt()
        {
            using var shop = Shop.Open();
            shop.WaitFor("== MainMenu");
            shop.Pocket.Tap("btnAbout");
            shop.WaitFor("== About");

            // The main menu has disappeared: it no longer takes the scan
            shop.Pocket.Keys("2020000000011");
            Thread.Sleep(300);
            Assert.DoesNotContain("toast", shop.WaitFor("== About"));

            // Back on the menu, it takes the scan again and cannot reach a server
            shop.Pocket.Back();
            shop.WaitFor("== MainMenu");
            shop.Pocket.Keys("2020000000011");
            // The app has no server address in its fresh data folder, so the menu's handling of
            // the scan ends in this red toast.
            shop.WaitFor("toast (red): Il n'y a aucune adresse ip de connexion");
        }

        [Fact]
        public void ScannerIntent_OnTheMainMenu_OpensTheWelcomeWithTheCode()
        {
            using var shop = Shop.Open();
            shop.Connect();

            // Unlike Keys, Intent sends the code as a scanner intent rather than as keystrokes.
            shop.Pocket.Intent("DUPONT");

            Assert.StartsWith("== WelcomeCustomer", shop.WaitFor("entry inputItemEntry: DUPONT"));
        }

        [Fact]
        public void Camera_UpcAScan_ClosesTheCameraAndGivesThePageThe13DigitCode()
        {
            using var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnWelcome");
            shop.WaitFor("== WelcomeCustomer");

            shop.Pocket.Tap("StartCameraButton");
            shop.WaitFor("== ZXingScannerPage");
            // The 12 digits of a UPC-A code reach the page with a leading 0 as 13 digits:
            // 123456789012 becomes 0123456789012.
            shop.Pocket.Camera("123456789012", "UPC_A");

            Assert.StartsWith("== WelcomeCustomer", shop.WaitFor("entry inputItemEntry: 0123456789012"));
        }

        [Fact]
        public void About_ShowsVersionAndBuildOfThePackageAndThePocketCode()
        {
            // The expected version and build are read from the manifest beside the test assembly,
            // so they are not written in the test.
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            using var shop = Shop.Open();
            shop.Connect();

            shop.Pocket.Tap("btnAbout");

            // The server registers this new terminal as PKT02 (its data file knows one)
            var sScreen = shop.WaitFor("label: PKT02");
            var n = Environment.NewLine;
            // The four labels must follow one another, each ending its line, so a value cannot
            // match inside a longer one.
            Assert.Contains("label: Version" + n + "label: " + (string)manifest.Attribute(android + "versionName") + n
                            + "label: Build" + n + "label: " + (string)manifest.Attribute(android + "versionCode") + n, sScreen);
        }

        [Fact]
        public void About_ModeSwitch_RootsTheWaitingLineMenuAndSurvivesARestart()
        {
            using var shop = Shop.Open();
            shop.Pocket.Tap("btnAbout");
            shop.WaitFor("== About");

            // The mode choice on About shows a File button; btnCancelBack then leaves on the
            // waiting-line menu.
            shop.Pocket.Tap("Skiman");
            shop.WaitFor("button: File");
            shop.Pocket.Tap("btnCancelBack");
            shop.WaitFor("== WaitingLineMenu");

            // Restart runs a new process on the same data folder, so only a mode saved there can
            // make it open on this menu.
            Assert.StartsWith("== WaitingLineMenu", shop.Restart());
        }

        [Fact]
        public void Back_ClosesTheOpenPopupFirst_ThenGoesBackAPage()
        {
            using var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnWelcome");
            shop.WaitFor("== WelcomeCustomer");
            shop.Pocket.Type("inputItemEntry", "1050");
            shop.WaitFor("RC26-1050");
            shop.Pocket.Select("RC26-1050");
            shop.WaitFor("popup BookingConfirmPopup");

            // This first Back must only close the popup: WaitUntil requires that no line starting
            // with popup remains, and the page stays WelcomeCustomer.
            shop.Pocket.Back();
            var sScreen = shop.WaitUntil(s => !s.Contains("popup "), "the popup closed");
            Assert.StartsWith("== WelcomeCustomer", sScreen);

            shop.Pocket.Back();
            shop.WaitFor("== MainMenu");
        }
    }
}
