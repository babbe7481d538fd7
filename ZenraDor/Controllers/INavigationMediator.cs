using System.Threading.Tasks;

using ZenraDor.Entities.Common;
using ZenraDor.ViewModels;

namespace ZenraDor.Controllers
{
    /// <summary>
    /// Médiateur de navigation : chaque écran passe par lui pour en atteindre un autre
    /// </summary>
    public interface INavigationMediator
    {
        /// <summary>
        /// Traite une demande de navigation
        /// </summary>
        /// <param name="navDirection">La destination ou le sens de la navigation</param>
        /// <param name="sender">Le view model à l'origine de la demande, null si elle vient du contrôleur</param>
        Task NotifyNavigation(NavigationCommand navDirection, BaseViewModel sender = null);
    }
}
