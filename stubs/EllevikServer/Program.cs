// Stand-in for the Ellevik back-end server (not available here): starts the server on the address given as first
// argument (optional second argument: the data file) and runs until the process is stopped.
using System;
using System.Threading;

namespace EllevikServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage : EllevikServer <adresse d'écoute> [fichier de données]");
                return 1;
            }

            new Server().Start(args[0], args.Length > 1 ? args[1] : null);
            Console.WriteLine("Serveur Ellevik à l'écoute sur {0}", args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
