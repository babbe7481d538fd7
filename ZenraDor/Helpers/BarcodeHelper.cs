using System.Text.RegularExpressions;

namespace ZenraDor.Helpers
{
    /// <summary>
    /// Reconnaissance des codes barres lus ou saisis
    /// </summary>
    public static class BarcodeHelper
    {
        #region Public methods

        /// <summary>
        /// Indique si le code est un EAN13 valide (13 chiffres, chiffre de contrôle juste)
        /// </summary>
        /// <param name="sCode">Le code, débarrassé de ses espaces en retour</param>
        public static bool IsCodeEAN13(ref string sCode)
        {
            bool bResult = false;

            if (sCode != null)
            {
                // The trimmed code is written back through ref even when the check fails.
                sCode = sCode.Trim();

                // [0-9] rather than \d keeps out non-ASCII digits, so each sCode[i] - '0' stays in
                // 0..9.
                if (Regex.IsMatch(sCode, @"^[0-9]{13}$"))
                {
                    int iSomme = 0;
                    // Weights 1 and 3 alternate from the first digit. Example 4006381333931: 20 +
                    // 23 * 3 = 89, so control is (10 - 9) % 10 = 1.
                    for (int i = 0; i < 12; i++)
                    {
                        int iChiffre = sCode[i] - '0';
                        iSomme += (i % 2 == 0) ? iChiffre : iChiffre * 3;
                    }

                    // The outer modulo turns 10 into 0 when the sum is a multiple of 10.
                    int iControle = (10 - (iSomme % 10)) % 10;
                    bResult = (sCode[12] - '0') == iControle;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Indique si le code est celui d'un article de réservation
        /// </summary>
        /// <param name="sCode">Le code, débarrassé de ses espaces en retour</param>
        public static bool IsCodeEAN13Booking(ref string sCode)
        {
            return IsMatchTrimmed(ref sCode, RegexHelper.Ean13BookingPatern);
        }

        /// <summary>
        /// Indique si le code est celui d'un emplacement de localisation
        /// </summary>
        /// <param name="sCode">Le code, débarrassé de ses espaces en retour</param>
        public static bool IsCodeEAN13Location(ref string sCode)
        {
            return IsMatchTrimmed(ref sCode, RegexHelper.Ean13LocationPatern);
        }

        #endregion

        #region Private methods

        private static bool IsMatchTrimmed(ref string sCode, string sPatern)
        {
            bool bResult = false;

            if (sCode != null)
            {
                // The trimmed code is returned through ref whether or not it matches; null gives
                // false and stays null.
                sCode = sCode.Trim();
                bResult = Regex.IsMatch(sCode, sPatern);
            }

            return bResult;
        }

        #endregion
    }
}
