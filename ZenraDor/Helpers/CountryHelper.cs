using System;
using System.Collections.Generic;
using System.Linq;

using ZenraDor.Entities.CustomerDetails;
using ZenraDor.Platform.Common.MessageFactory;

namespace ZenraDor.Helpers
{
    /// <summary>
    /// Liste des pays connus d'Ellevik, chargée une fois depuis le serveur
    /// </summary>
    public static class CountryHelper
    {
        #region Attributes

        private static readonly object threadLock = new object();
        /// <summary>
        /// Replaced as a whole under the lock and never modified in place.
        /// </summary>
        private static List<CountryEntity> lstCountries = new List<CountryEntity>();

        #endregion

        #region Public methods

        /// <summary>
        /// Charge la liste des pays depuis le serveur Ellevik
        /// </summary>
        public static void LoadCountries()
        {
            CountryMessageFactory factory = new CountryMessageFactory();
            CountryCollection countries = factory.GetCountryList();

            // On a failed or empty reply the previous list is kept.
            if (factory.SendProcessOk && countries != null && countries.Countries != null)
            {
                lock (threadLock)
                {
                    // Nameless entries are dropped so the Name lookups in GetCountry never meet
                    // null.
                    lstCountries = countries.Countries.Where(c => c != null && !string.IsNullOrEmpty(c.Name)).ToList();
                }
            }
        }

        /// <summary>
        /// Retrouve un pays par son nom : nom exact, sinon premier pays dont le nom commence par la saisie
        /// </summary>
        /// <param name="sName">Le nom saisi</param>
        /// <returns>Le pays, null si aucun ne correspond ou si la liste n'a pas pu être chargée</returns>
        public static CountryEntity GetCountry(string sName)
        {
            CountryEntity country = null;

            if (!string.IsNullOrWhiteSpace(sName))
            {
                string sSearched = sName.Trim();

                // La liste est chargée maintenant si le chargement en arrière-plan n'a pas encore abouti
                if (lstCountries.Count == 0)
                {
                    // Runs outside the lock, and again on every lookup while the server keeps
                    // failing.
                    LoadCountries();
                }

                lock (threadLock)
                {
                    // An exact name wins over a prefix; for a prefix, the first match in server
                    // order is returned.
                    country = lstCountries.FirstOrDefault(c => string.Equals(c.Name, sSearched, StringComparison.CurrentCultureIgnoreCase))
                        ?? lstCountries.FirstOrDefault(c => c.Name.StartsWith(sSearched, StringComparison.CurrentCultureIgnoreCase));
                }
            }

            return country;
        }

        /// <summary>
        /// Indique si le pays est la France
        /// </summary>
        public static bool IsLaFrance(CountryEntity country)
        {
            // Matched by name only, in the current culture, ignoring case.
            return country != null && string.Equals(country.Name, "France", StringComparison.CurrentCultureIgnoreCase);
        }

        #endregion
    }
}
