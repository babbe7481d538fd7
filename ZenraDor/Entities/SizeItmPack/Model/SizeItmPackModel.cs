/*
 * Wraps a SizeItmPackEntity for display together with a font style and a font size. Both
 * constructors set Font to FontAttributes.None. The parameterless constructor creates an empty
 * entity, while the other keeps the entity it is given. FontSize stays 0 until a caller sets it.
 */
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;
using Xamarin.Forms;

namespace ZenraDor.Entities.SizeItmPack.Model
{
    public class SizeItmPackModel : BaseModel
    {
        #region Variable
        SizeItmPackEntity entity;
        FontAttributes font;
        int fontSize;
        #endregion

        public SizeItmPackModel()
        {
            this.Entity = new SizeItmPackEntity();
            this.Font = FontAttributes.None;
        }

        /// <summary>
        /// Stores the given reference itself, so later edits to that entity show through Entity. A
        /// null argument leaves Entity null, because the setter sees no change from the null field.
        /// </summary>
        public SizeItmPackModel(SizeItmPackEntity sipEntity)
        {
            this.Entity = sipEntity;
            this.Font = FontAttributes.None;
        }

        #region Property
        /// <summary>
        /// Only assigning a different entity object raises Entity. Changes to the entity's own
        /// properties are reported by the entity itself.
        /// </summary>
        [DataMember(Name = "Entity")]
        public SizeItmPackEntity Entity
        {
            get { return this.entity; }
            set
            {
                if (this.entity != value)
                {
                    this.entity = value;
                    OnPropertyChanged("Entity");
                }
            }
        }

        [DataMember(Name = "Font")]
        public FontAttributes Font
        {
            get { return this.font; }
            set
            {
                if (this.font != value)
                {
                    this.font = value;
                    OnPropertyChanged("Font");
                }
            }
        }

        [DataMember(Name = "FontSize")]
        public int FontSize
        {
            get { return this.fontSize; }
            set
            {
                if (this.fontSize != value)
                {
                    this.fontSize = value;
                    OnPropertyChanged("FontSize");
                }
            }
        }
        #endregion
    }
}
