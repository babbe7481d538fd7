using System;

namespace ZenraDor.Platform.Common
{
    /// <summary>
    /// Résultat de l'association de l'appareil à un magasin
    /// </summary>
    public enum enumAssoServeurState
    {
        Error,
        Succes,
        PstNotAllowed
    }

    /// <summary>
    /// Résultat d'une demande d'association à un poste
    /// </summary>
    public enum enumPosteState
    {
        Error,
        Warning,
        Liste,
        Associated
    }

    /// <summary>
    /// Centrale du magasin, telle que le serveur la donne dans les données d'association
    /// </summary>
    public enum enumCentraleMagasin
    {
        None = 0,
        Caisse = 1
    }

    /// <summary>
    /// Type de centrale du magasin (mêmes valeurs que enumCentraleMagasin)
    /// </summary>
    public enum EnumMagasinTypeCentrale
    {
        /// <summary>
        /// Values are bound to enumCentraleMagasin, so a cast between the two enums keeps its
        /// meaning.
        /// </summary>
        None = enumCentraleMagasin.None,
        Caisse = enumCentraleMagasin.Caisse
    }

    /// <summary>
    /// Lecture de la centrale du magasin
    /// </summary>
    public static class CentraleMagasin
    {
        /// <summary>
        /// Convertit la centrale envoyée par le serveur (nom ou valeur, ex : "Caisse" ou "1")
        /// </summary>
        /// <returns>La centrale, None si elle est vide ou inconnue</returns>
        public static enumCentraleMagasin GetCentraleMagasin(string sCentrale)
        {
            enumCentraleMagasin eCentrale = enumCentraleMagasin.None;

            // TryParse accepts names in any case and also numeric strings. IsDefined then rejects
            // numbers with no member, so " caisse " gives Caisse and "7" gives None.
            if (!string.IsNullOrEmpty(sCentrale)
                && Enum.TryParse(sCentrale.Trim(), true, out enumCentraleMagasin eLue)
                && Enum.IsDefined(typeof(enumCentraleMagasin), eLue))
            {
                eCentrale = eLue;
            }

            return eCentrale;
        }
    }
}
