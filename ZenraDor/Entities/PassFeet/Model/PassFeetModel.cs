/*
 * Pairs a PassFeetEntity with three Xamarin.Forms colours, two for the ends of a gradient and one
 * for text, so the record and its display colours travel together. Every setter calls
 * OnPropertyChanged only when the new value differs from the stored one. None of the properties
 * carries an XML mapping.
 */
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.PassFeet.Entity;
using Xamarin.Forms;

namespace ZenraDor.Entities.PassFeet.Model
{
    public class PassFeetModel : BaseModel
    {
        #region Attributes
        private PassFeetEntity psEntity;
        private Color startGradientBckcolor;
        private Color endGradientBckcolor;
        private Color ctxtColor;
        #endregion

        #region Constructor
        /// <summary>
        /// Assigning through the PsEntity property rather than the field makes OnPropertyChanged
        /// fire once during construction, since the field is still null and differs from the new
        /// entity. PsEntity is therefore non-null after construction unless later set to null.
        /// </summary>
        public PassFeetModel() : base()
        {
            PsEntity = new PassFeetEntity();
        }
        #endregion

        #region Accessors and mutators
        [DataMember]
        public PassFeetEntity PsEntity
        {
            get
            {
                return psEntity;
            }

            set
            {
                if (psEntity != value)
                {
                    psEntity = value;
                    OnPropertyChanged(nameof(PsEntity));
                }
            }
        }

        /// <summary>
        /// The three colours have no initializer and keep Color's default value until assigned.
        /// </summary>
        [DataMember]
        public Color StartGradientBckcolor
        {
            get
            {
                return startGradientBckcolor;
            }
            set
            {
                if (startGradientBckcolor != value)
                {
                    startGradientBckcolor = value;
                    OnPropertyChanged(nameof(StartGradientBckcolor));
                }
            }
        }

        [DataMember]
        public Color EndGradientBckcolor
        {
            get
            {
                return endGradientBckcolor;
            }
            set
            {
                if (endGradientBckcolor != value)
                {
                    endGradientBckcolor = value;
                    OnPropertyChanged(nameof(EndGradientBckcolor));
                }
            }
        }

        [DataMember]
        public Color CTxtColor
        {
            get
            {
                return ctxtColor;
            }
            set
            {
                if (ctxtColor != value)
                {
                    ctxtColor = value;
                    OnPropertyChanged(nameof(CTxtColor));
                }
            }
        }
        #endregion
    }
}
