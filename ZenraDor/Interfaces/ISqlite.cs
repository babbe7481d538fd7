using SQLite;

namespace ZenraDor.Interfaces
{
    /// <summary>
    /// Accès à la base SQLite locale de l'appareil (fourni par la plateforme)
    /// </summary>
    public interface ISqlite
    {
        /// <summary>
        /// Ouvre la connexion à la base locale
        /// </summary>
        SQLiteConnection GetConnection();
    }
}
