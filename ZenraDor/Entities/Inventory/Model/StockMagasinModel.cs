/*
 * Display model holding one MagasinEntity reference on top of the BaseModel row state, so a new
 * instance starts white, visible and not a header.
 */
using ZenraDor.Entities.Common;
using ZenraDor.Entities.Magasin;
using System.Runtime.Serialization;

namespace ZenraDor.Entities.Inventory.Model
{
    public class StockMagasinModel : BaseModel
    {
        #region Constructor

        public StockMagasinModel()
        {
        }

        #endregion

        #region Attributes
        MagasinEntity magasinEntity;
        #endregion

        #region Properties
        [DataMember]
        public MagasinEntity MagasinEntity
        {
            get { return magasinEntity; }
            // Raises MagasinEntity when the entity is replaced; changes inside the held entity are
            // not announced by this model.
            set { if (magasinEntity != value) { magasinEntity = value; OnPropertyChanged("MagasinEntity"); } }
        }
        #endregion

    }
}
