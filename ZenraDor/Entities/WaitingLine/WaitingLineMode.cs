namespace ZenraDor.Entities.WaitingLine
{
    /// <summary>
    /// Mode de la file d'attente : entrée ou sortie des clients
    /// </summary>
    public enum WaitingLineMode
    {
        /// <summary>
        /// In is the default value (0) of an unset WaitingLineMode field.
        /// </summary>
        In,
        Out
    }
}
