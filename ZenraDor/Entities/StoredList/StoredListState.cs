namespace ZenraDor.Entities.StoredList
{
    /// <summary>
    /// Etat d'une liste (balise Etat : C, D, U, A). L'ordre compte : les listes affichées sont celles avant Used
    /// </summary>
    public enum StoredListState
    {
        /// <summary>
        /// Declaration order matters: Used must stay after Available because listed states are
        /// compared by this order.
        /// </summary>
        Unknown,
        Created,
        Available,
        Used,
        Cancel
    }
}
