namespace ZenraDor.Helpers
{
    /// <summary>
    /// Mode de fonctionnement du Pocket : menu skiman ou menu de file d'attente
    /// </summary>
    public enum PocketMode
    {
        /// <summary>
        /// None is not the stored default; Settings.CurrentMode falls back to Skiman.
        /// </summary>
        None,
        Skiman,
        WaitingLine
    }
}
