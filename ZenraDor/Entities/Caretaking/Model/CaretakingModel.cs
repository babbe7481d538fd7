/*
 * Bindable model for caretaking views that holds a CaretakingEntity plus a cell color and an icon
 * name. Neither the color nor the icon is derived from the entity here; callers set them. Every
 * setter raises a change notification only when the value differs.
 */
using System;
using System.Runtime.Serialization;
using Xamarin.Forms;
using ZenraDor.Entities.Caretaking.Entity;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.Caretaking.Model
{
    /// <summary>
    /// ViewModel class for CaretakingViewModel pages
    /// </summary>
    public class CaretakingModel : BaseModel
    {
        #region Members

        private CaretakingEntity ctEntity;
        private Color codemagColor;
        private String resaIconName;

        #endregion Members

        #region Ctors

        public CaretakingModel() : base()
        {
            // A fresh entity already holds its four parts, so bindings on CtEntity's parts find
            // none of them null.
            CtEntity = new CaretakingEntity();
            
        }

        public CaretakingModel(CaretakingEntity ctEntityToCopy)
        {                        
            // Stores the caller's entity itself, not a copy; the parameterless base constructor
            // still runs implicitly before this line.
            CtEntity = ctEntityToCopy;
        }

        #endregion Ctors

        #region Properties


        [DataMember]
        public CaretakingEntity CtEntity
        {
            get { return ctEntity; }
            set
            {
                if(ctEntity!=value)
                {
                    ctEntity = value;
                    
                    OnPropertyChanged("CtEntity");                                                                                                                    
                }
            }
        }

        /// <summary>
        /// Color of the MAG cell in Item output control
        /// </summary>
        [DataMember]
        public Color CodemagColor
        {
            get { return codemagColor; }
            set
            {
                // Setting an equal color again raises no notification.
                if(codemagColor != value)
                {
                    codemagColor = value;

                    OnPropertyChanged("CodemagColor");                                                                                                                    
                }
            }
        }

        /// <summary>
        /// Icon that raps Resa Yes or No
        /// </summary>
        [DataMember]
        public String ResaIconName
        {
            get { return resaIconName; }
            set
            {
                // String != compares by value, so assigning an equal icon name raises no
                // notification.
                if (resaIconName != value)
                {
                    resaIconName = value;

                    OnPropertyChanged("ResaIconName");
                }
            }
        }

        #endregion Properties
    }
}
