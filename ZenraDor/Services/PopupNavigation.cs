using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using ZenraDor.Pages.Controls;

namespace ZenraDor.Services
{
    /// <summary>
    /// Pile des popups affichées par-dessus la navigation de l'application
    /// </summary>
    public class PopupNavigation
    {
        #region Attributes

        /// <summary>
        /// This single shared stack is created eagerly when the type is first used.
        /// </summary>
        private static readonly PopupNavigation instance = new PopupNavigation();

        private readonly List<CustomPopup> lstPopups = new List<CustomPopup>();

        #endregion

        #region Properties

        /// <summary>
        /// L'unique pile des popups
        /// </summary>
        public static PopupNavigation Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Les popups affichées, la dernière au-dessus
        /// </summary>
        public IReadOnlyList<CustomPopup> PopupStack
        {
            // The read-only wrapper sees the live list, so later pushes and pops show up through
            // it.
            get { return lstPopups.AsReadOnly(); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Affiche une popup au-dessus des autres
        /// </summary>
        public Task PushAsync(CustomPopup page, bool animate = true)
        {
            // The same page can be pushed more than once. Remove then takes out only its first
            // occurrence.
            lstPopups.Add(page);
            page.SendAppearing();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Ferme la popup du dessus
        /// </summary>
        public Task PopAsync(bool animate = true)
        {
            if (lstPopups.Count == 0)
            {
                // An empty stack gives a faulted task rather than a synchronous throw, so the
                // error only surfaces when the task is awaited.
                return Task.FromException(new InvalidOperationException("Aucune popup à fermer"));
            }

            return RemovePageAsync(lstPopups[lstPopups.Count - 1], animate);
        }

        /// <summary>
        /// Ferme une popup
        /// </summary>
        public Task RemovePageAsync(CustomPopup page, bool animate = true)
        {
            // A page that is not on the stack is ignored, and the returned task still completes.
            if (lstPopups.Remove(page))
            {
                // La fermeture est immédiate : la tâche n'est visible que pendant la disparition
                page.DisappearingTransactionTask = Task.CompletedTask;
                page.SendDisappearing();
                page.DisappearingTransactionTask = null;
            }

            return Task.CompletedTask;
        }

        #endregion
    }
}
