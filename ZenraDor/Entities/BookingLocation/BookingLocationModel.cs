/*
 * Bindable wrapper around a BookingLocationEntity with two display names. The copying constructor
 * builds ItmBookingName once from the entity's item category and size. Neither name follows later
 * changes to the entity, and LocationName is left for callers to set.
 */
using System;
using System.Runtime.Serialization;
using ZenraDor.Entities.BookingLocation.Entity;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.BookingLocation
{
    /// <summary>
    /// BookingLocation class to have all in one
    /// </summary>
    public class BookingLocationModel : BaseModel
    {
        #region Members

        private BookingLocationEntity blEntity;
        private string itmBookingName;
        private string locationName;

        #endregion Members

        #region Ctors

        public BookingLocationModel() : base()
        {
            BlEntity = new BookingLocationEntity();            
        }

        public BookingLocationModel(BookingLocationEntity blEntityToCopy) : base()
        {
            // Stores the given entity object itself, not a copy, so edits made through the model
            // and through the caller's reference are shared.
            BlEntity = blEntityToCopy;

            // Needs a non-null entity with a non-null ItmBooking. A size adds a "/" part, e.g.
            // category "SKI" and size "160" give "SKI/160"; a null category with size "160" gives
            // "/160".
            if(!String.IsNullOrEmpty(blEntityToCopy.ItmBooking.Size))
            {
                ItmBookingName = blEntityToCopy.ItmBooking.Category + "/" + blEntityToCopy.ItmBooking.Size;
            }
            else
            {
                // Without a size the name is the category alone, or "" if the category is null.
                ItmBookingName = blEntityToCopy.ItmBooking.Category ?? "";
            }                        
        }

        #endregion Ctors

        #region Properties  

        [DataMember]
        public BookingLocationEntity BlEntity
        {
            get
            {
                return blEntity;
            }
            set
            {
                if (blEntity != value)
                {
                    blEntity = value;

                    OnPropertyChanged("BlEntity");
                }
            }
        }

        [DataMember]
        public string ItmBookingName
        {
            get
            {
                return itmBookingName;
            }
            set
            {
                if (itmBookingName != value)
                {
                    itmBookingName = value;

                    OnPropertyChanged("ItmBookingName");
                }
            }
        }

        [DataMember]
        public string LocationName
        {
            get
            {
                return locationName;
            }
            set
            {
                if (locationName != value)
                {
                    locationName = value;

                    OnPropertyChanged("LocationName");
                }
            }
        }

        #endregion Properties
    }
}
