/*
 * Covers finding the server, choosing a shop, associating a poste and a salesman, and how the app
 * reacts to refusals and server faults. Tests run against the Shop harness, whose Server can be
 * stopped and restarted on an edited copy of the data file by Reload. Notify reaches into the app
 * by reflection to send a navigation command on the Xamarin.Forms main thread, for the salesman
 * change that no test opens by a tap. The Jobs region holds the normal paths and the Faults region
 * the refusals and errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Xml.Linq;
using Xunit;
using ZenraDor.Device;

namespace ZenraDor.Tests
{
    /// <summary>
    /// Finding the Ellevik server, connecting to it and associating the device with a shop, a poste and a salesman.
    /// </summary>
    public class ConnectionTests
    {
        #region Jobs
        [Fact]
        public void TappingAFoundServer_OpensItsShops_AndThePickedShopIsInTheTitleBar()
        {
            using var shop = Shop.Open();
            shop.Pocket.Tap("btnConnection");
            shop.WaitFor("== NetworkParameter");
            shop.Pocket.Tap("btnSearch");
            // Waits until the search lists the server by its address and name before tapping that
            // row.
            shop.WaitFor(Shop.ServerAddress + " | ELLEVIK_VALTHORENS");

            shop.Pocket.Select(Shop.ServerAddress + " | ELLEVIK_VALTHORENS");
            // A server the app has not met before is announced with a warning while the shop list
            // is shown.
            Assert.Contains("toast (orange): Attention ! Vous êtes sur un nouveau serveur !", shop.WaitFor("Liste de magasin de travail"));
            shop.Pocket.Select("Val Thorens Caron");

            Assert.StartsWith("== MainMenu", shop.WaitFor("title bar: Magasin : Val Thorens Caron"));
        }

        [Fact]
        public void Restart_ReconnectsToTheSavedShop_AndAServerWithAnotherIdAsksForTheShopAgain()
        {
            using var shop = Shop.Open();
            shop.Connect("Val Thorens Caron");

            // After a restart the app reconnects to the saved shop, so the title bar shows it
            // again without any tap.
            shop.Restart();
            shop.WaitFor("title bar: Magasin : Val Thorens Caron");

            // Changing the Serveur element's id attribute and restarting makes the app treat it as
            // a different server and ask for the shop again.
            Reload(shop, x => x.Element("Connexion").Element("Serveur").SetAttributeValue("id", "NOUVEL-ELLEVIK"));
            shop.Restart();
            var sScreen = shop.WaitFor("Liste de magasin de travail");
            Assert.Contains("toast (orange): Attention ! Vous n'êtes plus sur le même serveur !", sScreen);
        }

        [Fact]
        public void TitleBarTap_ChangesTheShop()
        {
            using var shop = Shop.Open();
            shop.Connect();

            // The title bar itself is tappable, and its text is the tap target.
            shop.Pocket.Tap("Magasin : Val Thorens Centre");
            shop.WaitFor("Liste de magasin de travail");
            shop.Pocket.Select("Val Thorens Caron");

            Assert.StartsWith("== MainMenu", shop.WaitFor("title bar: Magasin : Val Thorens Caron"));
        }

        [Fact]
        public void PosteAssociation_PickedPosteIsInTheTitleBar_ThenTheDeviceIsAlreadyAssociated()
        {
            using var shop = Shop.Open();
            shop.Connect();

            shop.Pocket.Tap("btnPoste");
            var sScreen = shop.WaitFor("Liste de poste de travail");
            // P02 is held by the other terminal of the data file
            Assert.DoesNotContain("P02", sScreen);
            shop.Pocket.Select("P03 : Comptoir textile");
            shop.WaitFor("title bar: Magasin : Val Thorens Centre | Poste P03 : Comptoir textile");

            // A second tap on btnPoste does not list the postes again; it only confirms the
            // existing association.
            shop.Pocket.Tap("btnPoste");
            shop.WaitFor("toast (green): Le pocket est déjà associé avec le poste code : P03");
        }

        [Fact]
        public void SalerChange_AsksTheSalesmanToLogIn_AndHisPasswordAssociatesHim()
        {
            using var shop = Shop.Open();
            shop.Connect();

            // No tap in this test opens the login popup, so the command is sent straight to the
            // app's controller.
            Notify(shop.Pocket, "ChangeSalerAssociation");
            Assert.Contains("Identification du skiman", shop.WaitFor("popup LoginPopup"));
            shop.Pocket.Type("entryLog", "V01");
            shop.Pocket.Type("entryPwd", "1234");

            shop.WaitFor("toast (green): Vendeur Luc Martin associé");
        }

        [Fact]
        public void ServerStopped_AccueilClientShowsTheConnectionErrorAndStaysOnTheMenu()
        {
            using var shop = Shop.Open();
            shop.Connect();
            // Stopping the server and then restarting the app brings the device up disconnected.
            // Waiting for that status text makes sure of it before the tap.
            shop.Server.Stop();
            shop.Restart();
            shop.WaitFor("déconnécté");

            shop.Pocket.Tap("btnWelcome");

            var sScreen = shop.WaitFor("toast (red): Connexion " + Shop.ServerAddress + " : Impossible de joindre le serveur");
            Assert.StartsWith("== MainMenu", sScreen);
        }
        #endregion

        #region Faults
        [Fact]
        public void TypedAddress_BadFormatOrOtherNetwork_IsRefusedByTheApp()
        {
            using var shop = Shop.Open();
            shop.Pocket.Tap("btnConnection");
            shop.WaitFor("== NetworkParameter");

            // An octet above 255 fails the format check first. An address that is well formed but
            // in another network is refused next, and the page stays open.
            shop.Pocket.Type("inputIpEntry", "10.210.0.300");
            shop.WaitFor("toast (red): Le format de l'adresse ip saisie est incorrect");

            shop.Pocket.Type("inputIpEntry", "192.168.1.5");
            var sScreen = shop.WaitFor("toast (red): L'adresse ip saisie n'est pas dans le même réseau que l'appareil");
            Assert.StartsWith("== NetworkParameter", sScreen);
        }

        [Fact]
        public void OneShop_IsAssociatedAtOnce_AndTheTitleBarTapSaysThereIsNoOther()
        {
            using var shop = Shop.Open();
            // Keeps only the first Magasin element, so connecting associates that single shop
            // without showing a shop list.
            Reload(shop, x => x.Element("Connexion").Element("Magasins").Elements("Magasin").Skip(1).Remove());

            shop.Connect();
            Assert.StartsWith("== MainMenu", shop.WaitFor("toast (green): L'appareil est connecté. Magasin Val Thorens Centre à l'adresse ip " + Shop.ServerAddress));

            shop.Pocket.Tap("Magasin : Val Thorens Centre");
            shop.WaitFor("toast (orange): Il n'y a pas d'autres magasin disponible");
        }

        [Fact]
        public void ShopWithoutPockets_TheServersRefusalIsShownInAnAlert()
        {
            using var shop = Shop.Open();
            shop.Pocket.Tap("btnConnection");
            shop.WaitFor("== NetworkParameter");
            shop.Pocket.Type("inputIpEntry", Shop.ServerAddress);
            shop.WaitFor("Liste de magasin de travail");

            shop.Pocket.Select("Dépôt Les Menuires");

            // The server's refusal for this shop is shown in an alert dialog, not in a toast.
            shop.WaitFor("dialog alert: Association magasin Dépôt Les Menuires : Le magasin Dépôt Les Menuires n'autorise pas les terminaux");
        }

        [Fact]
        public void PosteAssociation_NoFreePosteLeft_TheServersWarningIsShownAsAWarning()
        {
            using var shop = Shop.Open();
            // Adds a terminal that holds poste P11 in shop VT2 for another address, so no poste is
            // left free in that shop.
            Reload(shop, x => x.Element("Connexion").Element("Terminaux").Add(new XElement("Terminal",
                new XAttribute("adresse", "10.210.0.8"), new XAttribute("magasin", "VT2"), new XAttribute("poste", "P11"))));
            shop.Connect("Val Thorens Caron");

            shop.Pocket.Tap("btnPoste");

            shop.WaitFor("toast (orange): Aucun poste de travail libre dans le magasin Val Thorens Caron");
        }

        [Fact]
        public void SalerLogin_WrongPasswordGivesTheServersError_CancelSaysIdentificationCancelled()
        {
            using var shop = Shop.Open();
            shop.Connect();

            Notify(shop.Pocket, "ChangeSalerAssociation");
            shop.WaitFor("popup LoginPopup");
            shop.Pocket.Type("entryLog", "V01");
            shop.Pocket.Type("entryPwd", "9999");
            // A wrong password shows the server's error code in a toast. The popup can then be
            // opened again by the same command.
            shop.WaitFor("toast (red): Mot de passe incorrect pour le vendeur V01. Code Erreur : -3");

            Notify(shop.Pocket, "ChangeSalerAssociation");
            shop.WaitFor("popup LoginPopup");
            shop.Pocket.Tap("btnCancel");
            shop.WaitFor("toast (red): Identification vendeur annulé !");
        }

        [Fact]
        public void SalerChange_OnAPosteWithItsOwnSalesman_AssociatesHimWithoutLogin()
        {
            using var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnPoste");
            shop.WaitFor("Liste de poste de travail");
            shop.Pocket.Select("P03 : Comptoir textile");
            shop.WaitFor("Poste P03");

            // On a poste that has its own salesman, the command associates him at once and no
            // login popup appears.
            Notify(shop.Pocket, "ChangeSalerAssociation");

            var sScreen = shop.WaitFor("toast (green): Vendeur Claire Favre associé au poste Comptoir textile");
            Assert.DoesNotContain("popup LoginPopup", sScreen);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Starts the shop's server again on a copy of its data file changed by the edit.
        /// </summary>
        static void Reload(Shop shop, Action<XElement> edit)
        {
            // Always starts from the data file in the test output folder, so edits from earlier
            // Reload calls do not add up.
            var data = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Data", "ellevik.xml"));
            edit(data.Root);
            // The edited copy is written into the parent directory of the shop's data folder.
            var sFile = Path.Combine(Path.GetDirectoryName(shop.DataFolder), "reloaded.xml");
            data.Save(sFile);
            // The running server is stopped before a new one starts on the same address with the
            // edited file.
            shop.Server.Stop();
            shop.Server.Start(Shop.ServerAddress, sFile);
        }

        /// <summary>
        /// Sends a navigation command to the app's controller on its main thread, as a view model does.
        /// </summary>
        static void Notify(Pocket pocket, string sCommand)
        {
            // The Pocket's private oPhone field gives an object from the app's assembly load
            // context. Xamarin.Forms and ZenraDor types are taken from that context so that they
            // are the types the running app uses.
            var phone = typeof(Pocket).GetField("oPhone", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pocket);
            var app = AssemblyLoadContext.GetLoadContext(phone.GetType().Assembly).Assemblies.ToList();
            var forms = app.First(a => a.GetName().Name == "Xamarin.Forms");
            // The command name must match a member of NavigationCommand, or Enum.Parse throws.
            var command = Enum.Parse(app.First(a => a.GetName().Name == "ZenraDor").GetType("ZenraDor.Entities.Common.NavigationCommand"), sCommand);
            Action notify = () =>
            {
                var current = forms.GetType("Xamarin.Forms.Application").GetProperty("Current").GetValue(null);
                var controller = current.GetType().GetProperty("MainController").GetValue(current);
                // NotifyNavigation is called with the command and null as its second argument.
                controller.GetType().GetMethod("NotifyNavigation").Invoke(controller, new[] { command, null });
            };
            // The lambda runs later on the app's main thread. Notify returns at once, so callers
            // wait on the screen for the result.
            forms.GetType("Xamarin.Forms.Device").GetMethod("BeginInvokeOnMainThread").Invoke(null, new object[] { notify });
        }
        #endregion
    }
}
