namespace ZenraDor.Helpers
{
    /// <summary>
    /// Codes retour des messages envoyés par les fabriques de messages
    /// </summary>
    public static class MessageFactoryHelpers
    {
        #region Enums

        /// <summary>
        /// Codes retour des messages de fiche de location
        /// </summary>
        public enum RentSheetMessageResultCode
        {
            /// <summary>
            /// Same value as ReturnCodeEnum.AllOk, the success code.
            /// </summary>
            RentSheetMessageResultCode_Ok = 10
        }

        #endregion Enums
    }
}
