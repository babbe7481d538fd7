/*
 * Common base that gives entities a PropertyChanged event and a NameEntity string. Derived setters
 * call OnPropertyChanged with their own property name so that bound views refresh.
 */
using System.Runtime.Serialization;

namespace ZenraDor.Entities.Common
{
    public abstract class BaseEntity : System.ComponentModel.INotifyPropertyChanged
    {
        string nameEntity;


        public BaseEntity()
        {

        }

        #region INotifyPropertyChanged Members
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            // With no subscriber the event is null, so this check skips raising it instead of
            // throwing.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Properties
        [DataMember]
        public string NameEntity
        {
            get { return nameEntity; }
            set { if (nameEntity != value) { nameEntity = value; OnPropertyChanged("NameEntity"); } }
        }
        #endregion

    }
}
