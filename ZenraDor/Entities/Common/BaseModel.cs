/*
 * Base for display models that carry list-row presentation state: background color, visibility, a
 * header flag and an icon name. Each of these raises PropertyChanged under its property name when
 * its value actually changes.
 */
using System.Runtime.Serialization;
using Xamarin.Forms;

namespace ZenraDor.Entities.Common
{
    public abstract class BaseModel : System.ComponentModel.INotifyPropertyChanged
    {
        public BaseModel()
        {
            // Setting the defaults through the properties means only BackgroundColor and IsVisible
            // actually change. IsHeader and Icon already hold false and null, so their setters do
            // nothing, and no listener can be attached yet during construction.
            BackgroundColor = Color.White;
            IsVisible = true;
            IsHeader = false;
            Icon = null;
        }

        #region INotifyPropertyChanged Members
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Properties
        [DataMember]
        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { if (backgroundColor != value) { backgroundColor = value; OnPropertyChanged("BackgroundColor"); } }
        }
        [DataMember]
        public bool IsVisible
        {
            get { return isVisible; }
            set { if (isVisible != value) { isVisible = value; OnPropertyChanged("IsVisible"); } }
        }
        [DataMember]

        public bool IsHeader
        {
            get { return isHeader; }
            set { if (isHeader != value) { isHeader = value; OnPropertyChanged("IsHeader"); } }
        }
        /// <summary>
        /// Icon stays null until it is set; null and empty are distinct values here, so changing
        /// null to empty raises a change.
        /// </summary>
        [DataMember]
        public string Icon
        {
            get { return icon; }
            set { if (icon != value) { icon = value; OnPropertyChanged("Icon"); } }
        }
        #endregion

        #region Attributes
        Color backgroundColor;
        bool isVisible;
        bool isHeader;
        string icon;
        #endregion

    }
}
