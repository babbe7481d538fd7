/*
 * Carries the texts and flags shown by the booking confirmation popup; the confirm and abandon
 * commands and their true/false result come from the base class. In this document
 * MakeAllBookingVerification fills every property through an object initializer before the popup
 * opens, choosing Msg from which warnings apply. Each setter raises PropertyChanged only when the
 * value really changes.
 */
using ZenraDor.Entities.Common;
using System.Runtime.Serialization;

namespace ZenraDor.ViewModels.PopupViewModel
{
    public class BookingConfirmPopupVM : BaseConfirmPopupVM
    {
        private string msg;
        private bool isMagVisible;
        private string nameMag;
        private bool isStartingDateVisible;
        private string startingDate;
        private string txtBtnConfirn;
        private string txtBtnCancel;

        /// <summary>
        /// Empty; all values arrive after construction through the properties.
        /// </summary>
        public BookingConfirmPopupVM()
        {
        }

        //Properties

        [DataMember]
        public string Msg
        {
            // Warning text, one of three messages depending on whether the store differs, the
            // start date is far off, or both.
            get
            {
                return msg;
            }
            set
            {
                if (msg != value)
                {
                    msg = value;
                    OnPropertyChanged("Msg");
                }
            }
        }

        /// <summary>
        /// Set when the booking comes from another store (sFromDiffMag equal to "1"); paired with
        /// NameMag, which holds that store's label from sLabMag.
        /// </summary>
        [DataMember]
        public bool IsMagVisible
        {
            get
            {
                return isMagVisible;
            }
            set
            {
                if (isMagVisible != value)
                {
                    isMagVisible = value;
                    OnPropertyChanged("IsMagVisible");
                }
            }
        }

        [DataMember]
        public string NameMag
        {
            get
            {
                return nameMag;
            }
            set
            {
                if (nameMag != value)
                {
                    nameMag = value;
                    OnPropertyChanged("NameMag");
                }
            }
        }

        /// <summary>
        /// Set when the booking's iOverdated is 1; paired with StartingDate, which receives the
        /// booking's RawDate string as is.
        /// </summary>
        [DataMember]
        public bool IsStartingDateVisible
        {
            get
            {
                return isStartingDateVisible;
            }
            set
            {
                if (isStartingDateVisible != value)
                {
                    isStartingDateVisible = value;
                    OnPropertyChanged("IsStartingDateVisible");
                }
            }
        }

        [DataMember]
        public string StartingDate
        {
            get
            {
                return startingDate;
            }
            set
            {
                if (startingDate != value)
                {
                    startingDate = value;
                    OnPropertyChanged("StartingDate");
                }
            }
        }

        /// <summary>
        /// Button captions, "Servir" and "Abandonner" when opened from the booking check.
        /// </summary>
        [DataMember]
        public string TxtBtnConfirn
        {
            get
            {
                return txtBtnConfirn;
            }
            set
            {
                if (txtBtnConfirn != value)
                {
                    txtBtnConfirn = value;
                    OnPropertyChanged("TxtBtnConfirn");
                }
            }
        }

        [DataMember]
        public string TxtBtnCancel
        {
            get
            {
                return txtBtnCancel;
            }
            set
            {
                if (txtBtnCancel != value)
                {
                    txtBtnCancel = value;
                    OnPropertyChanged("TxtBtnCancel");
                }
            }
        }
    }

}
