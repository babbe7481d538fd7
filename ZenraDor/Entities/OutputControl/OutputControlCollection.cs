/*
 * Wraps an observable list of output control rows, some of which are headers, and exposes the
 * sheet code of the first row that is not a header. The constructor fills Items with an empty
 * collection, so Items is null only if a caller sets null.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace ZenraDor.Entities.OutputControl
{
    public class OutputControlCollection : ZenraDor.Entities.Common.BaseEntity
    {
        #region Variable
        ObservableCollection<OutputControlEntity> items;
        #endregion

        public OutputControlCollection()
        {
            Items = new ObservableCollection<OutputControlEntity>();
        }

        /// <summary>
        /// Returns an empty string when Items is null or holds only headers. Otherwise it returns
        /// the first non-header row's SkimanSheetCode, which may itself be null. Example: rows
        /// header, X1, X2 give X1.
        /// </summary>
        public string SkimanSheetCode
        {
            get
            {
                var result = string.Empty;

                if (null != items)
                {
					if (items.Count(i => false == i.IsHeader) > 0)
					{
						result = items.First(i => false == i.IsHeader).SkimanSheetCode;
					}
                }

                return result;
            }
        }

        #region Property
        [DataMember(Name = "items")]
        public ObservableCollection<OutputControlEntity> Items
        {
            get { return items; }
            set
            {
                if (items != value)
                {
                    items = value;
                    this.OnPropertyChanged("Items");
                }
            }
        }
        #endregion
    }
}
