// Stand-in for the Android device (not available here): the console of the device. It starts the app
// (MainActivity) and shows the screen as text after each action; one action a line:
//   keys <text>                     key strokes of the hardware scanner/keyboard, then Enter
//   intent <code>                   the scanner's broadcast intent with the code
//   camera <code> [format]          the camera reads the code (ZXing format, EAN_13 by default)
//   tap <name, text or image> [in row <row>]
//                                   a button, image button, check box or tappable element (in that list row)
//   type <entry> <text>             focuses the entry, types the text into it (x:Name or a word of its placeholder), then Completed
//   select [<list name>] <row>      a list row, by index (from 0) or by text, or an item of the picker named
//   back                            the back button
//   answer <answer>                 the open dialog: ok, cancel, a button, a choice, a text, or "login password"
//   (empty line)                    shows the screen again
//   quit                            stops the device
// Argument: the device's data folder (else ZENRADOR_DATA, else ~/.zenrador).
using System;
using System.Diagnostics;
using System.Threading;

namespace ZenraDor.Device
{
    /// <summary>
    /// The device's console.
    /// </summary>
    public static class Program
    {
        #region Main
        public static int Main(string[] args)
        {
            var pocket = Pocket.Start(args.Length > 0 ? args[0] : null);
            Show(pocket);
            string sLine;
            while (!pocket.IsClosed && (sLine = Console.ReadLine()) != null && sLine.Trim() != "quit")
            {
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + sLine);
                try
                {
                    if (sLine.Trim().Length > 0)
                        pocket.Do(sLine);
                }
                catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is TimeoutException || ex is FormatException)
                {
                    Console.WriteLine("! " + ex.Message);
                }
                Show(pocket);
            }
            if (pocket.IsClosed)
                Console.WriteLine("(the app is closed)");
            return 0;
        }
        #endregion

        #region Screen
        /// <summary>
        /// Waits until the app has settled (idle without loading for a moment, or a dialog waits), then shows the screen.
        /// </summary>
        static void Show(Pocket pocket)
        {
            var watch = Stopwatch.StartNew();
            var idleSince = TimeSpan.Zero;
            while (watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                if (!(pocket.WaitIdle(TimeSpan.FromMilliseconds(100)) && !pocket.IsLoading) && !pocket.HasDialog)
                {
                    idleSince = watch.Elapsed;
                    continue;
                }
                if (watch.Elapsed - idleSince > TimeSpan.FromMilliseconds(400))
                    break;
                Thread.Sleep(50);
            }
            Console.WriteLine(pocket.Screen());
        }
        #endregion
    }
}
