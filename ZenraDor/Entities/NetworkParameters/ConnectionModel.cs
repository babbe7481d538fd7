/*
 * Wraps a ConnectionEntity together with a header flag and a background colour, so one object
 * carries both the connection data and how its row is drawn. Each of the three setters compares
 * the new value with the stored one. It stores the value and calls OnPropertyChanged with the
 * property's name only when they differ, so reassigning the same value is silent.
 */
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.NetworkParameter;
using Xamarin.Forms;

namespace ZenraDor.Entities.NetworkParameters
{
    public class ConnectionModel : BaseEntity
    {
        #region Attributes
        private ConnectionEntity connectionInfos;
        private bool isHeader;
        private Color backgroundColor;
        #endregion

        #region Accessors and mutators
        [DataMember]
        public ConnectionEntity ConnectionInfos
        {
            get
            {
                return connectionInfos;
            }

            set
            {
                // ConnectionEntity is a class, so this != compares references unless that type
                // defines its own operator; assigning an equal but distinct instance still counts
                // as a change.
                if (connectionInfos != value)
                {
                    connectionInfos = value;
                    OnPropertyChanged("ConnectionInfos");
                }
            }
        }

        [DataMember]
        public bool IsHeader
        {
            get
            {
                return isHeader;
            }

            set
            {
                if (isHeader != value)
                {
                    isHeader = value;
                    OnPropertyChanged("IsHeader");
                }
            }
        }

        [DataMember]
        public Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }

            set
            {
                if (backgroundColor != value)
                {
                    backgroundColor = value;
                    OnPropertyChanged("BackgroundColor");
                }
            }
        }

        #endregion
    }
}
