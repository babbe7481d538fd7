/*
 * Display model for one row of a stored-list screen, built from a StoredListItemEntity or created
 * empty for use as a header row. The entity constructor copies the identifier, code, count and
 * state and turns the date and count into display strings. IsHeader drives both IsActionVisible
 * and IconName, and CurrentState picks the status icon.
 */
using ZenraDor.Entities.Common;
using System;
using System.Runtime.Serialization;
using Xamarin.Forms;

namespace ZenraDor.Entities.StoredList
{
    public class StoredListItemModel : BaseEntity
    {
        public StoredListItemModel()
        {
        }

        /// <summary>
        /// Copies values straight into the fields, so no change notifications fire during
        /// construction. The date becomes day/month/year text, for example 5 March 2021 as
        /// "05/03/2021". The row starts as a non-header row with a white background. A null
        /// entitySource throws NullReferenceException.
        /// </summary>
        public StoredListItemModel(StoredListItemEntity entitySource)
        {
            id = entitySource.Id;
            ean13 = entitySource.Ean13;
            scanDate = entitySource.ScanDate.ToString("dd/MM/yyyy");
            totalNumber = entitySource.TotalNumber.ToString();
            currentState = entitySource.CurrentState;
            isHeader = false;
            backgroundColor = Color.FromHex("FFFFFF");

        }

        [DataMember]
        public int Id
        {
            get { return id; }
            set { if (id != value) { id = value; OnPropertyChanged("Id"); } }
        }

        [DataMember]
        public string Ean13
        {
            get { return ean13; }
            set { if (ean13 != value) { ean13 = value; OnPropertyChanged("Ean13"); } }
        }

        [DataMember]
        public string ScanDate
        {
            get { return scanDate; }
            set { if (scanDate != value) { scanDate = value; OnPropertyChanged("ScanDate"); } }
        }

        [DataMember]
        public bool IsHeader
        {
            get { return isHeader; }
            set { if (isHeader != value) { isHeader = value; OnPropertyChanged("IsHeader"); } }
        }

        /// <summary>
        /// Computed from IsHeader on each read, so header rows never show actions.
        /// </summary>
        public bool IsActionVisible
        {
            get { return !IsHeader; }
        }

        [DataMember]
        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { if (backgroundColor != value) { backgroundColor = value;OnPropertyChanged("BackgroundColor"); } }
        }

        [DataMember]
        public string TotalNumber
        {
            get { return totalNumber; }
            set { if (totalNumber != value) { totalNumber = value; OnPropertyChanged("TotalNumber"); } }
        }

        [DataMember]
        public StoredListItemState CurrentState
        {
            get { return currentState; }
            set { if (currentState != value) { currentState = value; OnPropertyChanged("CurrentState"); } }
        }

        /// <summary>
        /// Header rows get an empty icon name. Otherwise NotFound gives "circlered", Valid gives
        /// "circlegreen", and Unknown or any other state gives "circleempty".
        /// </summary>
        public string IconName
        {
            get
            {
                string icon = String.Empty;

                if (!IsHeader)
                {
                    switch (CurrentState)
                    {
                        case StoredListItemState.NotFound:
                            icon = "circlered";
                            break;
                        case StoredListItemState.Valid:
                            icon = "circlegreen";
                            break;
                        case StoredListItemState.Unknown:
                        default:
                            icon = "circleempty";
                            break;
                    }
                }

                return icon;
            }
        }

        #region Fields

        private int id;
        private string ean13;
        private string scanDate;
        private bool isHeader;

        private Color backgroundColor;
        private string totalNumber;

        private StoredListItemState currentState;
        #endregion
    }
}
