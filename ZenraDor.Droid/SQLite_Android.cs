/*
 * Opens the local SQLite database file in the device's personal folder. It is registered with the
 * Xamarin.Forms DependencyService, so shared code reaches it through ISqlite.
 */
using System;
using System.IO;

using SQLite;

using ZenraDor.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ZenraDor.Droid.SQLite_Android))]
namespace ZenraDor.Droid
{
    /// <summary>
    /// Base SQLite locale, dans le dossier personnel de l'appareil
    /// </summary>
    public class SQLite_Android : ISqlite
    {
        private const string sNomFichierBase = "ZenraDor.db3";

        public SQLiteConnection GetConnection()
        {
            string sDossier = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The file name is fixed, so every connection targets the same single database.
            string sChemin = Path.Combine(sDossier, sNomFichierBase);

            // Each call opens a new connection that the caller owns and must dispose.
            return new SQLiteConnection(sChemin);
        }
    }
}
