/*
 * Holds a validation flag and an output control item for a settings screen, both set and read from
 * outside, while ResetData only runs the base reset and leaves both values untouched.
 */
using ZenraDor.Controllers;
using ZenraDor.Entities.OutputControl;
using ZenraDor.Platform.Common.Connection;

namespace ZenraDor.ViewModels
{
    //*****************************************************************************
    /// <summary>
    /// ViewModel associé à la gestion des informations client.
    /// </summary>
    public class CustomerSettingViewModel : BaseViewModel
    {
        #region Constructor
        /// <summary>
        /// Both constructors set the same title.
        /// </summary>
        public CustomerSettingViewModel(INavigationMediator navigationItem) : base(navigationItem) { Title = "Réglage AFNOR"; }
        public CustomerSettingViewModel(INavigationMediator navigationItem, IConnectionService connService) : base(navigationItem, connService) { Title = "Réglage AFNOR"; }
        #endregion

        #region Property
        
        /// <summary>
        /// These are plain auto-properties, so changing them raises no property-changed
        /// notification.
        /// </summary>
        public bool IsSettingValidated { get; set; }
        public OutputControlEntity OutputControlItem { get; set; }
        #endregion

        #region function

        /// <summary>
        /// Fonction utilisée pour remettre à zéro les informations client.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();
        }

          #endregion
    }
}
