using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;
using ZenraDor.Device;

// The app keeps singletons and the server listens on one address: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenraDor.Tests
{
    /// <summary>
    /// The shop of a test: the Ellevik server on a fresh copy of its data file, and the Pocket running the app
    /// (MainActivity) with a fresh data folder (settings, SQLite file, device id).
    /// </summary>
    public sealed class Shop : IDisposable
    {
        #region Constants
        /// <summary>
        /// The server's address in the pocket network namespace (ZENRADOR_SERVER to use another one).
        /// </summary>
        public static readonly string ServerAddress = Environment.GetEnvironmentVariable("ZENRADOR_SERVER") ?? "10.210.0.1";

        /// <summary>
        /// How long a test waits for the screen it expects.
        /// </summary>
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
        #endregion

        #region Fields
        readonly string sFolder;

        /// <summary>
        /// Held while the server listens: test runs of other processes on the same address wait for it.
        /// </summary>
        readonly FileStream fsAddressLock;
        #endregion

        #region Constructor
        Shop()
        {
            // The lock file is named after the address, so only runs that use the same address
            // wait on each other. FileShare.None makes the open fail while another process holds
            // it.
            var sLock = Path.Combine(Path.GetTempPath(), "zenrador-tests-" + ServerAddress + ".lock");
            var watch = Stopwatch.StartNew();
            while (fsAddressLock == null)
            {
                try
                {
                    fsAddressLock = new FileStream(sLock, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (watch.Elapsed < TimeSpan.FromMinutes(10))
                {
                    Thread.Sleep(100);
                }
            }
            // A new Guid folder per shop gives every test fresh data.
            sFolder = Path.Combine(Path.GetTempPath(), "zenrador-tests", Guid.NewGuid().ToString("N"));
            DataFolder = Path.Combine(sFolder, "device");
            var sDataFile = Path.Combine(sFolder, "ellevik.xml");
            Directory.CreateDirectory(DataFolder);
            // The server works on a copy, so Data/ellevik.xml in the output folder is never
            // changed.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "ellevik.xml"), sDataFile);
            Server = new EllevikServer.Server();
            try
            {
                Server.Start(ServerAddress, sDataFile);
            }
            catch
            {
                // If the server fails to start, the lock is released so other runs are not held
                // for 10 minutes.
                fsAddressLock.Dispose();
                throw;
            }
        }
        #endregion

        #region Properties
        public EllevikServer.Server Server { get; private set; }

        /// <summary>
        /// The device's data folder.
        /// </summary>
        public string DataFolder { get; private set; }

        /// <summary>
        /// The device running the app.
        /// </summary>
        public Pocket Pocket { get; private set; }
        #endregion

        #region Start
        /// <summary>
        /// Starts the server and the app; returns once the app shows its first page.
        /// </summary>
        public static Shop Open()
        {
            var shop = new Shop();
            try
            {
                shop.Restart();
            }
            catch
            {
                // Disposing stops the server, releases the lock and removes the folder.
                shop.Dispose();
                throw;
            }
            return shop;
        }

        /// <summary>
        /// Starts the app again in a new process, on the same data folder; returns once it shows its first page.
        /// </summary>
        public string Restart()
        {
            Pocket = Pocket.Start(DataFolder);
            // "== " begins every page header, so this returns on whichever page the app shows
            // first.
            return WaitFor("== ");
        }

        /// <summary>
        /// Connects the app as the user does: Connexion, the server's address, then the shop (when the server
        /// has several); returns the main menu once connected.
        /// </summary>
        public string Connect(string sShop = "Val Thorens Centre")
        {
            Pocket.Tap("btnConnection");
            WaitFor("inputIpEntry");
            Pocket.Type("inputIpEntry", ServerAddress);
            // A server with one shop connects straight away; with several, the shop list is shown
            // first.
            var sScreen = WaitUntil(s => s.Contains("Liste de magasin de travail") || s.Contains("L'appareil est connecté"), "the shops or the connection");
            if (sScreen.Contains("Liste de magasin de travail"))
            {
                Pocket.Select(sShop);
            }
            return WaitFor("L'appareil est connecté");
        }
        #endregion

        #region Waiting
        /// <summary>
        /// Waits until the app is idle without loading (or waits on a dialog) and the screen shows the text;
        /// returns the screen.
        /// </summary>
        public string WaitFor(string sText)
        {
            return WaitUntil(s => s.Contains(sText), "'" + sText + "'");
        }

        /// <summary>
        /// Waits until the app is idle without loading (or waits on a dialog) and the screen fits; returns the
        /// screen.
        /// </summary>
        public string WaitUntil(Func<string, bool> fits, string sWhat)
        {
            var watch = Stopwatch.StartNew();
            var sScreen = string.Empty;
            while (watch.Elapsed < Timeout)
            {
                // An open dialog counts as settled even if the app is still busy, so a wait can
                // stop on a dialog.
                var bSettled = (Pocket.WaitIdle(TimeSpan.FromMilliseconds(100)) && !Pocket.IsLoading) || Pocket.HasDialog;
                sScreen = Pocket.Screen();
                if (bSettled && fits(sScreen))
                {
                    return sScreen;
                }
                // A round can take about 120 ms, 100 ms of idle wait plus this pause.
                Thread.Sleep(20);
            }
            throw new TimeoutException("Not shown within " + Timeout.TotalSeconds + " s: " + sWhat + "\n" + sScreen
                                       + string.Join("\n", Pocket.Errors));
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            // The server is stopped before the lock is released, so a waiting run starts only once
            // the address is free.
            Server.Stop();
            fsAddressLock.Dispose();
            try
            {
                Directory.Delete(sFolder, true);
            }
            catch (IOException)
            {
            }
        }
        #endregion
    }
}
