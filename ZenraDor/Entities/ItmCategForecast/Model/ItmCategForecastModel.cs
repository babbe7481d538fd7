/*
 * Wraps one forecast entity with Xamarin.Forms text and background colours for a bound view. The
 * constructor gives an empty entity, black text and a white background. Nothing here reads the
 * entity's RgbTxt or RgbBck strings, so CTxtColor and CBckColor change only when assigned.
 */
using ZenraDor.Entities.ItmCategForecast.Entity;
using Xamarin.Forms;

namespace ZenraDor.Entities.ItmCategForecast.Model
{
    using System.Runtime.Serialization;
    using ZenraDor.Entities.Common;

    public class ItmCategForecastModel : BaseModel
    {
        private ItmCategForecastEntity icfEntity;

        private Color ctxtColor;

        private Color cbckColor;

        public ItmCategForecastModel()
        {
            IcfEntity = new ItmCategForecastEntity();
            CTxtColor = Color.Black;
            CBckColor = Color.White;
        }

        [DataMember]
        public ItmCategForecastEntity IcfEntity
        {
            get
            {
                return this.icfEntity;
            }

            set
            {
                // Notifies only when a different instance is assigned. Edits to the current
                // entity's own properties raise nothing here, because its properties are plain
                // auto-properties.
                if (this.icfEntity != value)
                {
                    this.icfEntity = value;
                    this.OnPropertyChanged("IcfEntity");
                }
            }
        }

        [DataMember]
        public Color CTxtColor
        {
            get
            {
                return this.ctxtColor;
            }

            set
            {
                // Setting the same colour again raises no notification.
                if (this.ctxtColor != value)
                {
                    this.ctxtColor = value;
                    this.OnPropertyChanged("CTxtColor");
                }
            }
        }

        [DataMember]
        public Color CBckColor
        {
            get
            {
                return this.cbckColor;
            }

            set
            {
                if (this.cbckColor != value)
                {
                    this.cbckColor = value;
                    this.OnPropertyChanged("CBckColor");
                }
            }
        }
    }
}
