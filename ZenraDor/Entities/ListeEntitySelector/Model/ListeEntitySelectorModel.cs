/*
 * Bindable holder for one entity of any BaseEntity type. It raises an Entity notification when a
 * different instance is assigned, and it starts null because no constructor sets it.
 */
namespace ZenraDor.Entities.ListeEntitySelector.Model
{
    using System.Runtime.Serialization;
    using ZenraDor.Entities.Common;

    public class ListeEntitySelectorModel : BaseModel
    {
        private BaseEntity entity;

        [DataMember]
        public BaseEntity Entity
        {
            get
            {
                return this.entity;
            }

            set
            {
                if (this.entity != value)
                {
                    this.entity = value;
                    this.OnPropertyChanged("Entity");
                }
            }
        }
    }
}
