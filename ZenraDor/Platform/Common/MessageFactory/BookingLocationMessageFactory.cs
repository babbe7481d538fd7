/*
 * Sends three steps that tie a booking to a location, each as a BookingLocationPostMessage through
 * the inherited SendMessage, and returns the reply. The public methods differ only in the action
 * name ("Begin", "Associate", "UpdtAsso") given to the shared builder.
 */
using ZenraDor.Entities.BookingLocation;
using ZenraDor.Entities.BookingLocation.Message;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class BookingLocationMessageFactory : MessageFactory<BookingLocationPostMessage, BookingLocationGetMessage>
    {
        public BookingLocationGetMessage BeginAssociation(BookingLocationEntity blmParam)
        {
            BookingLocationPostMessage mParam = BuildMessageParameter(blmParam, "Begin");
            return SendMessage(mParam, null);
        }

        public BookingLocationGetMessage AssociateLocation(BookingLocationEntity blmParam)
        {
            BookingLocationPostMessage mParam = BuildMessageParameter(blmParam, "Associate");
            return SendMessage(mParam, null);
        }

        public BookingLocationGetMessage UpdateAssociation(BookingLocationEntity blmParam)
        {
            BookingLocationPostMessage mParam = BuildMessageParameter(blmParam, "UpdtAsso");
            return SendMessage(mParam, null);
        }

        private BookingLocationPostMessage BuildMessageParameter(BookingLocationEntity blmParam, string msgAction)
        {
            // Copies the codes from the entity's ItmBooking and Location, so both must be
            // non-null, and passes IndexLogTable through unchanged.
            return new BookingLocationPostMessage
            {
                ActionName = msgAction,
                BookingCode = blmParam.ItmBooking.Code,
                LocationCode = blmParam.Location.Code,
                IndexLogTable = blmParam.IndexLogTable

            };
        }
    }
}
