namespace ZenraDor.Entities.StoredList
{
    /// <summary>
    /// Etat d'un article de liste, renvoyé par Ellevik dans la balise Valide (-1 tant que non synchronisé)
    /// </summary>
    public enum StoredListItemState
    {
        /// <summary>
        /// Kept at -1 so an unsynchronised item differs from NotFound (0).
        /// </summary>
        Unknown = -1,
        NotFound = 0,
        Valid = 1
    }
}
