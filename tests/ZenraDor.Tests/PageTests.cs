using System;
using System.Threading;
using Xunit;

namespace ZenraDor.Tests
{
    /// <summary>
    /// The project's pages loaded from their XAML with their view models: bindings, behaviours, appearing.
    /// </summary>
    public class PageTests
    {
        [Fact]
        public void TitleBarLabel_FollowsTheViewModel_OnceConnected()
        {
            using var shop = Shop.Open();
            shop.WaitFor("title bar: Aucun serveur actif");

            shop.Connect();

            Assert.StartsWith("== MainMenu", shop.WaitFor("title bar: Magasin : Val Thorens Centre"));
        }

        [Fact]
        public void TypingTheServerAddress_RunsTheEntryBehaviourWithIt()
        {
            using var shop = Shop.Open();
            shop.Pocket.Tap("btnConnection");
            shop.WaitFor("== NetworkParameter");

            shop.Pocket.Type("inputIpEntry", Shop.ServerAddress);

            var sScreen = shop.WaitFor("Liste de magasin de travail");
            Assert.Contains("[2] Dépôt Les Menuires", sScreen);
        }

        [Fact]
        public void PushAndPop_HandTheScanToThePageShown()
        {
            using var shop = Shop.Open();
            shop.WaitFor("== MainMenu");
            shop.Pocket.Tap("btnAbout");
            shop.WaitFor("== About");

            // About has appeared and the main menu has disappeared: the menu no longer takes the scan
            shop.Pocket.Keys("2020000000011");
            Thread.Sleep(300);
            Assert.DoesNotContain("toast", shop.WaitFor("== About"));

            // Back on the menu, it takes the scan again (and cannot reach a server)
            shop.Pocket.Back();
            shop.WaitFor("== MainMenu");
            shop.Pocket.Keys("2020000000011");
            shop.WaitFor("toast (red): Il n'y a aucune adresse ip de connexion");
        }
    }
}
