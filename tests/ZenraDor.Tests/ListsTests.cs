/*
 * Exercises the configured lists page and the inventory pages through the Shop harness. A list is
 * created with a name prompt and a type choice, then filled by key scans, intents, the camera page
 * or typed codes, and sent to the server. Its icon turns from dark red to green once it is
 * synchronised. Inventories are loaded from the server, opened (with a download confirmation the
 * first time), counted and synchronised. Counters builds the label block for the number of items
 * in the database and the number counted. Each test waits for a toast or a row text in the screen
 * dump and checks colours and counts in that same snapshot.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ZenraDor.Tests
{
    /// <summary>
    /// Configured lists (Listes) and inventories (Autres fonctions, Inventaire): kept in the device's SQLite file,
    /// counted on the device and synchronised with Ellevik.
    /// </summary>
    public class ListsTests
    {
        /// <summary>
        /// Evaluated once, when the class is first used, and compared with the date shown in each
        /// list row.
        /// </summary>
        static readonly string sToday = DateTime.Now.ToString("dd/MM/yyyy");

        #region Lists
        /// <summary>
        /// With bConnect false the app has no server, which the synchronisation-refusal test relies
        /// on.
        /// </summary>
        static Shop OpenLists(bool bConnect = true)
        {
            var shop = Shop.Open();
            if (bConnect)
            {
                shop.Connect();
            }
            shop.Pocket.Tap("btnList");
            shop.WaitFor("label lblWelcome: Listes dynamiques");
            return shop;
        }

        /// <summary>
        /// Adds a list of this type (Vente, Location); returns the list's page.
        /// </summary>
        static string NewList(Shop shop, string sName, string sType)
        {
            // The name prompt comes before the type choice. The list's page then opens with the
            // name shown as a label.
            shop.Pocket.Tap("AddListButton");
            shop.WaitFor("dialog prompt: Entrer le nom de la liste");
            shop.Pocket.Answer(sName);
            shop.WaitFor("Sélectionner le type de la liste");
            shop.Pocket.Answer(sType);
            return shop.WaitFor("label: " + sName);
        }

        static string BackToLists(Shop shop)
        {
            shop.Pocket.Back();
            return shop.WaitFor("label lblWelcome: Listes dynamiques");
        }

        [Fact]
        public void NewList_OpensEmpty_ThenSynchroniseAllTurnsItGreen()
        {
            using var shop = OpenLists();

            Assert.Contains("label: Quantité total de produits ajoutés :", NewList(shop, "Textile", "Vente"));
            // A new Vente list that is not synchronised shows the eurodarkred icon and the row's
            // menu icon.
            Assert.Contains("[1] Textile | " + sToday + " (eurodarkred) (more_vert.png)", BackToLists(shop));

            shop.Pocket.Tap("SynchroAllListButton");

            // After synchronising all lists the same row shows eurogreen. Location lists use the
            // skiboot icons instead.
            Assert.Contains("[1] Textile | " + sToday + " (eurogreen)", shop.WaitFor("toast (green): Synchronisation effectuée"));
        }

        [Fact]
        public void NameAndTypeFilters_ShowTheMatchingLists()
        {
            using var shop = OpenLists();
            NewList(shop, "Textile", "Vente");
            BackToLists(shop);
            NewList(shop, "Skis", "Location");
            Assert.Contains("[1] Skis | " + sToday + " (skibootdarkred)", BackToLists(shop));

            // The filter "Sk" leaves one list. The row count includes the header, which gives 2
            // rows.
            shop.Pocket.Type("Filtrer", "Sk");
            var sScreen = shop.WaitFor("toast (green): Une liste correspondante aux filtres");
            Assert.Contains("list listCollection: 2 rows", sScreen);
            Assert.Contains("[1] Skis", sScreen);

            shop.Pocket.Type("Filtrer", "");
            shop.WaitFor("[2] Textile");
            // Tapping Loc unchecks the rent box, which hides Location lists and leaves Vente ones.
            shop.Pocket.Tap("Loc");
            sScreen = shop.WaitFor("checkbox RentCheckBox: [ ]");
            Assert.Contains("[1] Textile", sScreen);
            Assert.DoesNotContain("Skis", sScreen);
        }

        [Fact]
        public void EmptyName_IsAskedAgain_AndCancellingTheTypeCreatesNoList()
        {
            using var shop = OpenLists();
            shop.Pocket.Tap("AddListButton");
            shop.WaitFor("dialog prompt: Entrer le nom de la liste");

            // Answering "ok" to the prompt gives an empty name. That raises the missing-name
            // alert, and then the prompt is shown again.
            shop.Pocket.Answer("ok");
            shop.WaitFor("dialog alert \"Nom liste manquant\"");
            shop.Pocket.Answer("ok");
            shop.WaitFor("dialog prompt: Entrer le nom de la liste");
            shop.Pocket.Answer("Bonnets");
            shop.WaitFor("Sélectionner le type de la liste");
            // Cancelling the type choice creates nothing, so only the header row remains once the
            // dialogs close.
            shop.Pocket.Answer("Annuler");

            var sScreen = shop.WaitUntil(s => !s.Contains("dialog"), "the dialogs closed");
            Assert.Contains("label lblWelcome: Listes dynamiques", sScreen);
            Assert.Contains("list listCollection: 1 rows", sScreen);
        }

        [Fact]
        public void RowMenu_SynchronisesOneList_ThenSaysItIsDone()
        {
            using var shop = OpenLists();
            NewList(shop, "Skis", "Location");
            BackToLists(shop);

            shop.Pocket.Tap("more_vert.png");
            shop.WaitFor("[Synchroniser cette liste] [Supprimer cette liste] [Retour]");
            shop.Pocket.Answer("Synchroniser cette liste");
            // Synchronising one list from its row menu turns its icon green. A second request only
            // says that it is already synchronised.
            Assert.Contains("[1] Skis | " + sToday + " (skibootgreen)", shop.WaitFor("toast (green): Liste Skis synchronisée avec ellevik"));

            shop.Pocket.Tap("more_vert.png");
            shop.WaitFor("[Synchroniser cette liste]");
            shop.Pocket.Answer("Synchroniser cette liste");
            shop.WaitFor("toast (green): La liste Skis est déjà synchronisée avec ellevik");
        }

        [Fact]
        public void DeletedList_LeavesTheScreen_AndSynchroniseAllSendsItOnce()
        {
            using var shop = OpenLists();
            NewList(shop, "Skis", "Location");
            BackToLists(shop);

            shop.Pocket.Tap("more_vert.png");
            shop.WaitFor("[Supprimer cette liste]");
            shop.Pocket.Answer("Supprimer cette liste");
            // Deleting a list that is not synchronised asks for confirmation first, because its
            // data would be lost.
            shop.WaitFor("dialog confirm: La liste Skis n'est pas synchronisée, vous allez perdre toutes vos données si vous la supprimez. Voulez-vous continuer ?");
            shop.Pocket.Answer("Oui");
            Assert.Contains("list listCollection: 1 rows", shop.WaitUntil(s => !s.Contains("dialog"), "the list deleted"));

            // The first synchronise-all after the deletion succeeds. The second one right after it
            // finds no list left to send.
            shop.Pocket.Tap("SynchroAllListButton");
            shop.WaitFor("toast (green): Synchronisation effectuée");
            shop.Pocket.Tap("SynchroAllListButton");
            shop.WaitFor("toast (orange): Aucune liste à synchroniser");
        }

        [Fact]
        public void SynchroniseAll_WithoutConnection_IsRefused()
        {
            using var shop = OpenLists(false);

            shop.Pocket.Tap("SynchroAllListButton");

            shop.WaitFor("toast (orange): Synchronisation impossible : l'appareil n'est pas connecté à un serveur ellevik");
        }
        #endregion

        #region List contents
        [Fact]
        public void Articles_ByScanCameraAndTyping_AreSynchronisedWithTheirFoundIcons()
        {
            using var shop = OpenLists();
            NewList(shop, "Textile", "Vente");

            // Items come in through four channels: keys, an intent, the camera page and the typed
            // entry. The keyed scan and the intent scan of the same code merge into one row with
            // quantity 2, so the total reaches 4.
            shop.Pocket.Keys("3760001010015");
            shop.WaitFor("toast (green): Article 3760001010015 ajouté");
            shop.Pocket.Intent("3760001010015");
            shop.WaitFor("[1] 3760001010015 | 2");
            shop.Pocket.Tap("StartCameraButton");
            shop.WaitFor("== ZXingScannerPage");
            // Camera feeds a code to the scanner page, which reports it only while it is scanning.
            shop.Pocket.Camera("3760001020014");
            shop.WaitFor("toast (green): Article 3760001020014 ajouté");
            shop.Pocket.Tap("ChangeScanModeButton");
            shop.WaitFor("entry inputItemEntry");
            shop.Pocket.Type("inputItemEntry", "1234567");
            var sScreen = shop.WaitFor("toast (green): Article 1234567 ajouté");
            Assert.Contains("label: Quantité total de produits ajoutés :" + Environment.NewLine + "label: 4", sScreen);

            shop.Pocket.Tap("SynchronizeButton");

            sScreen = shop.WaitFor("toast (green): Synchronisation avec ellevik effectuée");
            // After synchronising, circlered marks a code the server does not know and circlegreen
            // a known one. Rows are matched from "]" because their indices are not checked here.
            Assert.Contains("] 1234567 | 1 (circlered)", sScreen);
            Assert.Contains("] 3760001020014 | 1 (circlegreen)", sScreen);
            Assert.Contains("] 3760001010015 | 2 (circlegreen)", sScreen);
            Assert.Contains("[1] Textile | " + sToday + " (eurogreen)", BackToLists(shop));
        }

        [Fact]
        public void RentList_TakesOneOfEachItem_PlusMinusAndDeleteKeepTheTotal()
        {
            using var shop = OpenLists();
            NewList(shop, "Skis", "Location");
            shop.Pocket.Keys("3760002010014");
            shop.WaitFor("[1] 3760002010014 | 1");

            // A Location list holds at most one of each item. A second scan and the plus button
            // are both refused, and minus cannot go below 1.
            shop.Pocket.Keys("3760002010014");
            shop.WaitFor("toast (orange): Impossible, pour un article de loc, d'avoir un total supérieur à 1");
            shop.Pocket.Tap("plus.png");
            shop.WaitFor("toast (orange): Impossible, pour un article de loc, d'avoir un total supérieur à 1");
            shop.Pocket.Tap("minus.png");
            shop.WaitFor("toast (orange): Action impossible : le nombre total ne peut être inférieur à 1");

            // Only delete removes the item, after a confirmation, leaving the header row and a
            // total of 0.
            shop.Pocket.Tap("delete.png");
            shop.WaitFor("dialog confirm: L'élèment 3760002010014 va être supprimer de la liste, voulez-vous continuer ?");
            shop.Pocket.Answer("Oui");
            var sScreen = shop.WaitUntil(s => !s.Contains("dialog"), "the article deleted");
            Assert.Contains("list LstItm: 1 rows", sScreen);
            Assert.Contains("label: Quantité total d'articles ajoutés :" + Environment.NewLine + "label: 0", sScreen);
        }

        [Fact]
        public void SaleList_PlusAndMinus_ChangeTheRowAndTheTotal()
        {
            using var shop = OpenLists();
            NewList(shop, "Textile", "Vente");
            shop.Pocket.Keys("3760001030013");
            shop.WaitFor("[1] 3760001030013 | 1");

            // On a Vente list plus and minus change the row by one and the total follows it: 1, 2,
            // 3, then 2.
            shop.Pocket.Tap("plus.png");
            shop.WaitFor("[1] 3760001030013 | 2");
            shop.Pocket.Tap("plus.png");
            shop.WaitFor("[1] 3760001030013 | 3");
            shop.Pocket.Tap("minus.png");

            Assert.Contains("label: Quantité total de produits ajoutés :" + Environment.NewLine + "label: 2", shop.WaitFor("[1] 3760001030013 | 2"));
        }
        #endregion

        #region Inventories
        /// <summary>
        /// Every inventory test starts from a connected app on the inventory list, with the
        /// server's inventories just loaded.
        /// </summary>
        static Shop OpenInventories()
        {
            var shop = Shop.Open();
            shop.Connect();
            shop.Pocket.Tap("btnMainMenu1");
            shop.WaitFor("== MainMenu1");
            shop.Pocket.Tap("btnInventory");
            shop.WaitFor("label lblWelcome: Listes des inventaires");
            shop.Pocket.Tap("LoadEllevikInventoriesButton");
            shop.WaitFor("toast (green): Succés. Code : 1");
            return shop;
        }

        /// <summary>
        /// Opens an inventory shown; the first time, confirms its download.
        /// </summary>
        static string OpenInventory(Shop shop, string sCode, bool bFirstTime = true)
        {
            // Selecting an inventory that is not yet on the device asks to confirm a long
            // download. bFirstTime false skips that step for one that is already kept.
            shop.Pocket.Select(sCode);
            if (bFirstTime)
            {
                shop.WaitFor("ATTENTION Temps de chargement long");
                shop.Pocket.Answer("Continuer");
            }
            return shop.WaitFor("label: Code inventaire :" + Environment.NewLine + "label: " + sCode);
        }

        static string Counters(int iInDb, int iCounted)
        {
            // The labels must appear in this order, the database count before the counted count,
            // separated by the platform's newline.
            return string.Join(Environment.NewLine, "label: Itm BD :", "label: " + iInDb, "label: Itm inventoriés :", "label: " + iCounted);
        }

        [Fact]
        public void InventoriesOfTheShop_AreLoaded_AndOpeningOneDownloadsItsItems()
        {
            // The harness is held in a variable and disposed at the end of the block, which
            // includes a restart of the app.
            var shop = Shop.Open();
            using (shop)
            {
                shop.Connect();
                shop.Pocket.Tap("btnMainMenu1");
                shop.WaitFor("== MainMenu1");
                shop.Pocket.Tap("btnInventory");
                // A device with no inventory saved shows this warning when the page opens.
                shop.WaitFor("toast (orange): Attention, vous n'avez aucun inventaire sauvergardé localement");

                shop.Pocket.Tap("LoadEllevikInventoriesButton");
                var sScreen = shop.WaitFor("toast (green): Succés. Code : 1");
                Assert.Contains("2501 | 01/12/2026 | Val Thorens Centre (eurogreen)", sScreen);
                Assert.Contains("2502 | 02/12/2026 | Val Thorens Centre (skibootgreen)", sScreen);
                // Only 2501 and 2502 are checked by name; 2503 must not be listed after the load.
                Assert.DoesNotContain("2503", sScreen);

                Assert.Contains(Counters(7, 0), OpenInventory(shop, "2501"));
                shop.Pocket.Back();
                // Once 2501 has been downloaded, its row gains the menu icon and the green mark.
                Assert.Contains("2501 | 01/12/2026 | Val Thorens Centre (eurogreen) (more_vert.png) (green)", shop.WaitFor("Listes des inventaires"));

                // Kept on the device: shown again after a restart, and opened without a new download
                shop.Restart();
                shop.Pocket.Tap("btnMainMenu1");
                shop.WaitFor("== MainMenu1");
                shop.Pocket.Tap("btnInventory");
                // After the restart both inventories are still listed from the device, and 2501
                // opens without the download prompt.
                Assert.Contains("list InventoryCollection: 2 rows", shop.WaitFor("[1] 2501 | 01/12/2026"));
                Assert.Contains(Counters(7, 0), OpenInventory(shop, "2501", false));
            }
        }

        [Fact]
        public void SaleAndRentBoxes_HideAndShowTheirInventories()
        {
            using var shop = OpenInventories();

            // Vnt and Loc toggle the sale and rent inventories. WaitUntil waits until the hidden
            // rows have left the screen.
            shop.Pocket.Tap("Vnt");
            var sScreen = shop.WaitUntil(s => !s.Contains("2501"), "the sale inventories hidden");
            Assert.Contains("2502 | 02/12/2026", sScreen);
            shop.Pocket.Tap("Loc");
            Assert.DoesNotContain("2502", shop.WaitUntil(s => !s.Contains("2502"), "the rent inventories hidden"));
            // Tapping Vnt again shows the sale inventory while the rent ones stay hidden.
            shop.Pocket.Tap("Vnt");
            Assert.DoesNotContain("2502", shop.WaitFor("2501 | 01/12/2026"));
        }

        [Fact]
        public void DeletingAnInventoryAfterALoad_RemovesItFromTheDevice()
        {
            using var shop = OpenInventories();
            OpenInventory(shop, "2502");
            shop.Pocket.Back();
            shop.WaitFor("Listes des inventaires");
            shop.Pocket.Tap("LoadEllevikInventoriesButton");
            shop.WaitFor("toast (green): Succés. Code : 1");

            // The loaded inventory comes first
            shop.Pocket.Tap("more_vert.png");
            shop.WaitFor("[Supprimer cet inventaire]");
            shop.Pocket.Answer("Supprimer cet inventaire");
            shop.WaitFor("dialog confirm \"ATTENTION\": Voulez vous vraiment supprimer l'inventaire 2502");
            shop.Pocket.Answer("ok");
            var sScreen = shop.WaitUntil(s => !s.Contains("dialog") && !s.Contains("2502"), "the inventory deleted");
            // No red toast may appear while the inventory is deleted.
            Assert.DoesNotContain("toast (red)", sScreen);

            shop.Pocket.Tap("btnCancelBack");
            shop.WaitFor("== MainMenu1");
            shop.Pocket.Tap("btnInventory");
            // With its only downloaded inventory deleted, the device has none saved again.
            shop.WaitFor("toast (orange): Attention, vous n'avez aucun inventaire sauvergardé localement");
        }

        [Fact]
        public void InventoryNoLongerOnEllevik_TurnsGreyAtTheNextLoad()
        {
            using var shop = OpenInventories();
            OpenInventory(shop, "2501");
            shop.Pocket.Back();
            shop.WaitFor("Listes des inventaires");

            // Ellevik starts again without the inventory; the device connects to it again
            shop.Server.Stop();
            // The data file next to the shop's data folder is edited in place. A separate server
            // started on it is stopped in finally, which frees the address even when an assertion
            // fails.
            var sDataFile = Path.Combine(Path.GetDirectoryName(shop.DataFolder), "ellevik.xml");
            var xData = XDocument.Load(sDataFile);
            xData.Descendants("Inventaire").First(i => (string)i.Attribute("code") == "2501").Remove();
            xData.Save(sDataFile);
            var server = new EllevikServer.Server();
            server.Start(Shop.ServerAddress, sDataFile);
            try
            {
                // Goes back twice to the main menu and connects again, so that the app talks to
                // the restarted server.
                shop.Pocket.Back();
                shop.WaitFor("== MainMenu1");
                shop.Pocket.Back();
                shop.WaitFor("== MainMenu");
                shop.Connect();
                shop.Pocket.Tap("btnMainMenu1");
                shop.WaitFor("== MainMenu1");
                shop.Pocket.Tap("btnInventory");
                shop.WaitFor("[1] 2501 | 01/12/2026");

                shop.Pocket.Tap("LoadEllevikInventoriesButton");

                var sScreen = shop.WaitFor("toast (green): Succés. Code : 1");
                // A downloaded inventory that is no longer on the server turns grey (#808080),
                // while 2502, still on the server, stays white.
                Assert.Contains("2501 | 01/12/2026 | Val Thorens Centre (eurogreen) (more_vert.png) (#808080)", sScreen);
                Assert.Contains("2502 | 02/12/2026 | Val Thorens Centre (skibootgreen) (more_vert.png) (#FFFFFF)", sScreen);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void InventoryThatCannotBeDownloaded_StaysNotLoaded()
        {
            using var shop = OpenInventories();

            shop.Pocket.Select("2504");
            shop.WaitFor("ATTENTION Temps de chargement long");
            shop.Pocket.Answer("Continuer");
            // The download fails and the page stays on the list. The row stays white, and
            // selecting it again asks for the download again.
            var sScreen = shop.WaitFor("toast (red): L'inventaire 2504 ne contient aucun article à inventorier. Code Erreur :-5");
            Assert.Contains("Listes des inventaires", sScreen);
            Assert.Contains("2504 | 04/12/2026 | Val Thorens Centre (eurogreen) (more_vert.png) (#FFFFFF)", sScreen);

            shop.Pocket.Select("2504");
            shop.WaitFor("ATTENTION Temps de chargement long");
        }
        #endregion

        #region Inventory counting
        [Fact]
        public void Counting_ByScanCameraAndQuantity_IsSynchronised()
        {
            using var shop = OpenInventories();
            OpenInventory(shop, "2501");

            // The first scan of a code in the inventory adds its product and size as a row with
            // quantity 1. The newest row is at index 1.
            shop.Pocket.Keys("3760001010015");
            shop.WaitFor("[1] TSH100 | S | 1");
            shop.Pocket.Intent("3760001010015");
            shop.WaitFor("[1] TSH100 | S | 2");
            shop.Pocket.Tap("StartCameraButton");
            shop.WaitFor("== ZXingScannerPage");
            shop.Pocket.Camera("3760001020014");
            shop.WaitFor("[1] GNT200 | 8 | 1");
            shop.Pocket.Keys("3760001050011");
            // A code outside the inventory is still listed, in red and with empty fields.
            Assert.Contains("[1] 3760001050011 () (red)", shop.WaitFor("toast (red): Le code barre 3760001050011 ne fait pas parti de l'inventaire"));

            // Tapping the quantity text opens a prompt. Answering 5 replaces the 1, and the
            // counted total becomes 7 = 2 for TSH100 + 5 for GNT200.
            shop.Pocket.Tap("1");
            shop.WaitFor("dialog prompt: Changer la quantité inventoriéé de GNT200/8");
            shop.Pocket.Answer("5");
            Assert.Contains(Counters(7, 7), shop.WaitFor("[1] GNT200 | 8 | 5"));
            shop.Pocket.Tap("5");
            shop.WaitFor("dialog prompt: Changer la quantité inventoriéé");
            // An answer that is a bar code rather than a quantity is counted as a scan, with a
            // warning.
            shop.Pocket.Answer("3760001030013");
            Assert.Contains("[1] BON300 | TU | 1", shop.WaitFor("toast (orange): Attention, vous avez scanné un code barre alors que vous étiez entrain de changer la quantité inventoriée."));

            shop.Pocket.Tap("SynchronizeButton");
            shop.WaitFor("toast (green): Synchro réussi. Code : 1");
            shop.Pocket.Back();
            shop.WaitFor("2501 | 01/12/2026 | Val Thorens Centre (eurogreen)");
        }

        [Fact]
        public void QuantityPrompt_TooLongANumberBeforeAScan_CountsTheScanAndSaysTheNumberIsTooLarge()
        {
            using var shop = OpenInventories();
            OpenInventory(shop, "2501");
            shop.Pocket.Keys("3760001020014");
            shop.WaitFor("[1] GNT200 | 8 | 1");

            shop.Pocket.Tap("1");
            shop.WaitFor("dialog prompt: Changer la quantité inventoriéé de GNT200/8");
            // A long number followed by a bar code: the code is still counted (GNT200 goes from 1
            // to 2), and the number is refused as too large.
            shop.Pocket.Answer("99999999999" + "3760001020014");

            Assert.Contains("[1] GNT200 | 8 | 2", shop.WaitFor("toast (red): Attention le nombre est trop grand"));
        }

        [Fact]
        public void CountsSent_AreKeptByEllevik_ForTheNextDownload()
        {
            using var shop = OpenInventories();
            OpenInventory(shop, "2501");
            shop.Pocket.Keys("3760001020014");
            shop.WaitFor("[1] GNT200 | 8 | 1");
            shop.Pocket.Keys("3760001020014");
            shop.WaitFor("[1] GNT200 | 8 | 2");
            // The counts are sent, the local copy is deleted and the inventory is downloaded
            // again. One more scan then shows 3, so the server kept the 2 that were sent.
            shop.Pocket.Tap("SynchronizeButton");
            shop.WaitFor("toast (green): Synchro réussi. Code : 1");
            shop.Pocket.Back();
            shop.WaitFor("Listes des inventaires");
            shop.Pocket.Tap("more_vert.png");
            shop.WaitFor("[Supprimer cet inventaire]");
            shop.Pocket.Answer("Supprimer cet inventaire");
            shop.WaitFor("dialog confirm \"ATTENTION\"");
            shop.Pocket.Answer("ok");
            shop.WaitUntil(s => !s.Contains("dialog") && !s.Contains("2501"), "the inventory deleted");

            shop.Pocket.Tap("LoadEllevikInventoriesButton");
            shop.WaitFor("toast (green): Succés. Code : 1");
            OpenInventory(shop, "2501");
            shop.Pocket.Keys("3760001020014");

            shop.WaitFor("[1] GNT200 | 8 | 3");
        }

        [Fact]
        public void ManualCode_TakesAnEanOrAProductCodePrefix()
        {
            using var shop = OpenInventories();
            OpenInventory(shop, "2501");

            // A typed code matches the start of a product code regardless of case. "gnt" matches
            // one product and counts it, while "tsh" matches several and opens a choice list.
            TypeCode(shop, "gnt");
            shop.WaitFor("[1] GNT200 | 8 | 1");

            TypeCode(shop, "tsh");
            var sScreen = shop.WaitFor("label: Liste article/produit");
            Assert.Contains("list entityListView: 3 rows", sScreen);
            shop.Pocket.Select("M/TSH100");
            shop.WaitFor("[1] TSH100 | M | 1");

            TypeCode(shop, "TSH");
            shop.WaitFor("label: Liste article/produit");
            // Leaving the choice list without picking a row counts nothing and shows a warning.
            shop.Pocket.Back();
            shop.WaitFor("toast (orange): Aucun éléments n'a été choisi");

            TypeCode(shop, "zzz");
            // A typed code with no match is listed in red, the same way an unknown bar code is.
            Assert.Contains("[1] zzz () (red)", shop.WaitFor("toast (red): Le code zzz ne fait pas parti de l'inventaire"));
        }

        static void TypeCode(Shop shop, string sCode)
        {
            // Each call taps the mode button again to switch to manual entry before typing the
            // code.
            shop.Pocket.Tap("ChangeScanModeButton");
            shop.WaitFor("entry inputItemEntry");
            shop.Pocket.Type("inputItemEntry", sCode);
        }

        [Fact]
        public void RentInventory_CountsAFollowedItemOnce_BanalisedOnesAgain()
        {
            using var shop = OpenInventories();
            OpenInventory(shop, "2502");

            // In a rent inventory the followed item SKR170 counts once however often it is
            // scanned, while BAT120 counts every scan: 1 + 2 = 3 counted.
            shop.Pocket.Keys("3760002010014");
            shop.WaitFor("[1] SKR170 | 170 | 1");
            shop.Pocket.Keys("3760002030012");
            shop.WaitFor("[1] BAT120 | 120 | 1");
            shop.Pocket.Keys("3760002030012");
            shop.WaitFor("[1] BAT120 | 120 | 2");
            shop.Pocket.Keys("3760002010014");
            var sScreen = shop.WaitFor("[1] SKR170 | 170 | 1");
            Assert.Contains(Counters(7, 3), sScreen);

            // A followed item's quantity cannot be typed, and − stops at 0
            Assert.Throws<InvalidOperationException>(() => shop.Pocket.Tap("1"));
            shop.Pocket.Tap("minus.png");
            shop.WaitFor(Counters(7, 2));
            // The first minus took the row from 1 to 0 and the counted total from 3 to 2. This
            // second minus changes neither, and the row shows an empty quantity.
            shop.Pocket.Tap("minus.png");
            Assert.Contains(Counters(7, 2), shop.WaitFor("[1] SKR170 | 170 ()"));
        }
        #endregion
    }
}
