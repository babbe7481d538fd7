namespace ZenraDor.Helpers
{
    /// <summary>
    /// Motifs des saisies et des codes barres reconnus par l'application.
    /// Les codes barres internes Ellevik sont des EAN13 de diffusion restreinte :
    /// préfixe de 3 chiffres, numéro sur 9 chiffres complété par des zéros, chiffre de contrôle.
    /// </summary>
    public static class RegexHelper
    {
        /// <summary>
        /// Adresse IPv4
        /// </summary>
        public const string IpPatern = @"^((25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])\.){3}(25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])$";

        /// <summary>
        /// Adresse email
        /// </summary>
        public const string EmailPatern = @"^[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}$";

        /// <summary>
        /// Numéro de téléphone français (0X XX XX XX XX ou +33 X XX XX XX XX)
        /// </summary>
        public const string PhonePatern = @"^(?:(?:\+|00)33[\s.-]?|0)[1-9](?:[\s.-]?[0-9]{2}){4}$";

        /// <summary>
        /// Code barre d'un article de réservation (préfixe 200)
        /// </summary>
        public const string Ean13BookingPatern = @"^200[0-9]{10}$";

        /// <summary>
        /// Code barre d'un emplacement de localisation (préfixe 201)
        /// </summary>
        public const string Ean13LocationPatern = @"^201[0-9]{10}$";

        /// <summary>
        /// Code barre d'une carte suiveuse (préfixe 202)
        /// </summary>
        public const string Ean13FollowingCardPatern = @"^202[0-9]{10}$";
    }
}
