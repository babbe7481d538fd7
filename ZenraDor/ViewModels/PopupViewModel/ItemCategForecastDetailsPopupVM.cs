/*
 * Detail popup for item category forecasts: the constructor turns each entity into a model whose
 * text and background colors are parsed from the entity's hex strings, and appends it to the
 * inherited list. Previous and next navigation is not handled here; the caller passes both
 * commands and their enabled states in, and the popup only exposes them for binding.
 */
using Acr.UserDialogs;
using ZenraDor.Entities.ItmCategForecast.Entity;
using ZenraDor.Entities.ItmCategForecast.Model;
using ZenraDor.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenraDor.ViewModels.PopupViewModel
{
    public class ItemCategForecastDetailsPopupVM : BasePopupListItemVM
    {
        private string date;
        private bool prevDetailsEnbale;
        private bool nextDetailsEnable;

        /// <summary>
        /// Leaves both commands null and both enable flags false.
        /// </summary>
        public ItemCategForecastDetailsPopupVM()
        {
        }

        /// <summary>
        /// Runs the parameterless base constructor first, so ItemModelCollection already exists and
        /// AddItemBottom appends instead of showing the error toaster. Date is not set here.
        /// </summary>
        public ItemCategForecastDetailsPopupVM(List<ItmCategForecastEntity> lstEntity, ICommand previousCmd, ICommand nextCmd, bool prevEnable, bool nextEnable)
        {
            PrevDetailsEnable = prevEnable;
            NextDetailsEnable = nextEnable;
            PreviousCmd = previousCmd;
            NextCmd = nextCmd;
            ItmCategForecastModel icfModel = null;
            if (lstEntity != null && lstEntity.Count > 0)
            {
                foreach(ItmCategForecastEntity entity in lstEntity)
                {
                    icfModel = new ItmCategForecastModel
                    {
                        IcfEntity = entity,
                        CTxtColor = Color.FromHex(entity.RgbTxt),
                        CBckColor = Color.FromHex(entity.RgbBck)
                    };
                    // Appending keeps the models in the order of lstEntity; a null or empty list
                    // leaves the popup with no rows.
                    AddItemBottom(icfModel);
                }
            }
        }

        #region Properties

        [DataMember]
        public string Date
        {
            get
            {
                return date;
            }
            set
            {
                if (date != value)
                {
                    date = value;
                    OnPropertyChanged("Date");
                }
            }
        }

        [DataMember]
        public bool PrevDetailsEnable
        {
            get
            {
                return prevDetailsEnbale;
            }
            set
            {
                if (prevDetailsEnbale != value)
                {
                    prevDetailsEnbale = value;
                    OnPropertyChanged("PrevDetailsEnable");
                }
            }
        }

        [DataMember]
        public bool NextDetailsEnable
        {
            get
            {
                return nextDetailsEnable;
            }
            set
            {
                if (nextDetailsEnable != value)
                {
                    nextDetailsEnable = value;
                    OnPropertyChanged("NextDetailsEnable");
                }
            }
        }

        /// <summary>
        /// Supplied by the caller; with the parameterless constructor they stay null until
        /// assigned.
        /// </summary>
        public ICommand NextCmd { get; set; }
        public ICommand PreviousCmd { get; set; }

        #endregion
    }
}
