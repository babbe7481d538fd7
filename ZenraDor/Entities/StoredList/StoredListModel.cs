/*
 * Display row for a stored list whose type may be Inventory, Sale or another value. It is built
 * from a StoredListEntity or left empty through the parameterless constructor. The converting
 * constructor copies the id, type, sync state and description, turns the optional creation date
 * into text, and sets a white background, visible state and non-header flag. IconName picks an
 * icon name from the type and sync state, and EvaluatePrioriyInList returns 1 for headers, 2 for
 * visible rows and 3 for hidden ones. Setters notify only on change.
 */
using System;
using Xamarin.Forms;
using ZenraDor.Entities.Common;
using System.Runtime.Serialization;

namespace ZenraDor.Entities.StoredList
{
	public class StoredListModel : BaseEntity
	{
		int id;
        string description;
        /// <summary>
        /// Kept as display text rather than a date, so any ordering by this value compares strings.
        /// </summary>
        string creationDate;
        StoredListType listType;
        bool isHeader;
        Color backgroundColor;
        bool isSynchronized;
        /// <summary>
        /// False with the parameterless constructor and true with the converting one.
        /// </summary>
        bool isVisible;

        /// <summary>
        /// Leaves every field at its default: Id 0, null strings, the list type's zero value, not a
        /// header, not synchronized and not visible.
        /// </summary>
        public StoredListModel()
        {

        }

        /// <summary>
        /// entitySource must not be null, since the very first property read on it would throw a
        /// NullReferenceException.
        /// </summary>
        public StoredListModel(StoredListEntity entitySource)
        {
            this.Id = entitySource.Id;
            this.ListType = entitySource.ListType;
            // A missing date becomes an empty string. A present one gets a two-digit day and month
            // and a four-digit year. In a .NET format string the slash stands for the current
            // culture's date separator, so some cultures print another character.
            this.CreationDate = entitySource.CreationDate.HasValue ? entitySource.CreationDate.Value.ToString("dd/MM/yyyy") : String.Empty;
            this.IsHeader = false;
            this.IsSynchronized = entitySource.IsSynchronized;
            // FromHex with FFFFFF gives opaque white, the same colour OutputControlEntity rows
            // start with.
            this.BackgroundColor = Xamarin.Forms.Color.FromHex("FFFFFF");
            this.Description = entitySource.Description;
            // Rows built from an entity start visible and non-header, so EvaluatePrioriyInList
            // returns 2 for them until a caller changes those flags.
            this.IsVisible = true;
        }

        #region Property
        [DataMember(Name = "id")]
		public int Id
		{
			get
			{
				return this.id;
			}
			set
			{
				if (this.id != value)
				{
					this.id = value;
					OnPropertyChanged("Id");
				}
			}
		}

        [DataMember(Name = "description")]
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        [DataMember(Name = "creationDate")]
        public string CreationDate
        {
            get
            {
                return this.creationDate;
            }
            set
            {
                if (this.creationDate != value)
                {
                    this.creationDate = value;
                    OnPropertyChanged("CreationDate");
                }
            }
        }

        [DataMember(Name = "listType")]
        public StoredListType ListType
        {
            get
            {
                return this.listType;
            }
            set
            {
                if (this.listType != value)
                {
                    this.listType = value;
                    OnPropertyChanged("ListType");
                }
            }
        }

        [DataMember(Name = "isHeader")]
        public bool IsHeader
        {
            get
            {
                return this.isHeader;
            }
            set
            {
                if (this.isHeader != value)
                {
                    this.isHeader = value;
                    OnPropertyChanged("IsHeader");
                }
            }
        }

        /// <summary>
        /// Has no field of its own. It is computed as the negation of IsHeader each time it is
        /// read.
        /// </summary>
        public bool IsActionVisible
        {
            get
            {
                return false == IsHeader;
            }
        }

        [DataMember(Name = "backgroundColor")]
        public Color BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }
            set
            {
                if (this.backgroundColor != value)
                {
                    this.backgroundColor = value;
                    OnPropertyChanged("BackgroundColor");
                }
            }
        }

        [DataMember(Name = "isSynchronized")]
        public bool IsSynchronized
        {
            get
            {
                return this.isSynchronized;
            }
            set
            {
                if (this.isSynchronized != value)
                {
                    this.isSynchronized = value;
                    OnPropertyChanged("IsSynchronized");
                }
            }
        }

        [DataMember(Name = "isVisible")]
        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        /// <summary>
        /// Inventory lists give skibootgreen when synchronized and skibootdarkred when not. Sale
        /// lists give eurogreen or eurodarkred in the same way, and any other type gives an empty
        /// string. The value is recomputed on every read and has no notification of its own.
        /// </summary>
        public string IconName
        {
            get
            {
                string result;
                switch(ListType)
                {
                    case StoredListType.Inventory:
                        result = IsSynchronized ? "skibootgreen" : "skibootdarkred";
                        break;
                    case StoredListType.Sale:
                        result = IsSynchronized ? "eurogreen" : "eurodarkred";
                        break;
                    default:
                        result = string.Empty;
                        break;
                }

                return result;
            }
        }
		#endregion

        /// <summary>
        /// Header rows return 1 whatever IsVisible says. Other rows return 2 when visible and 3
        /// when hidden. Example: a hidden non-header row returns 3, while a hidden header still
        /// returns 1. The starting 0 is always overwritten.
        /// </summary>
        public int EvaluatePrioriyInList()
        {
            int result = 0;
            if (false == IsHeader)
            {
                if (IsVisible)
                {
                    result = 2;
                }
                else
                {
                    result = 3;
                }
            }
            else
            {
                result = 1;
            }

            return result;
        }
    }
}
