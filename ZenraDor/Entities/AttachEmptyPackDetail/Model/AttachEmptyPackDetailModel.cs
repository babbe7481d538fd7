/*
 * Bindable wrapper around one detail entity. The constructor creates a new entity, so Entity
 * starts non-null. Its setter notifies only when a different object reference is assigned.
 */
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.AttachEmptyPackDetail.Entity;

namespace ZenraDor.Entities.AttachEmptyPackDetail.Model
{
    public class AttachEmptyPackDetailModel : BaseModel
    {
        public AttachEmptyPackDetailModel()
        {
            this.Entity = new AttachEmptyPackDetailEntity();
        }

        private AttachEmptyPackDetailEntity entity;
        [DataMember]
        public AttachEmptyPackDetailEntity Entity
        {
            get { return entity; }
            set
            {
                if (entity == value)
                    return;

                entity = value;
                OnPropertyChanged("Entity");
            }
        }
    }
}
