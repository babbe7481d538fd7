namespace ZenraDor.Entities.StoredList
{
    /// <summary>
    /// Type d'une liste (balise Type : V pour vente, L pour location)
    /// </summary>
    public enum StoredListType
    {
        Unknown,
        Sale,
        /// <summary>
        /// Inventory shares this value, so Rent and Inventory cannot be told apart.
        /// </summary>
        Rent,
        /// <summary>
        /// Liste de location, nommée ainsi dans les écrans des listes
        /// </summary>
        Inventory = Rent
    }
}
