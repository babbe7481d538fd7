/*
 * Builds request messages about bookings and Skiman sheets, sends them through the inherited
 * SendMessage, and returns the BookingDetails reply. Each request method starts from
 * BuildMessageParameter, which fills Parameters with alternating name and value entries, then
 * appends its own pairs. LinkBookingWithItem and DeleteSkimanSheetItem also check ReturnedCode and
 * clear the inherited SendProcessOk flag when the code does not fit, so callers should read that
 * flag after the call. DecodeBookingDetails is separate and rewrites entity sequences in item text
 * in place.
 */
using ZenraDor.Entities.BookingDetails;
using ZenraDor.Entities.Common;
using System.Collections.Generic;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class BookingDetailsMessageFactory : MessageFactory<BasicPostMessage, BookingDetails>
    {
        public BookingDetailsMessageFactory()
        {
        }

        public BookingDetails GetBookingDetails(string bookingCode)
        {
            // No action name is set, and the empty Skiman sheet code is still sent as a name/value
            // pair.
            BasicPostMessage bpm = BuildMessageParameter(bookingCode, string.Empty, "PoiRes");
            return this.SendMessage(bpm, null);
        }

        public BookingDetails LinkBookingWithItem(string bookingCode, string skimanSheetCode, BookingDetailsItem selectedItem, string itemCode)
        {
            BasicPostMessage bpm = BuildMessageParameter(bookingCode, skimanSheetCode, "PoiRes", "ajout");
            // The "id" value is taken from selectedItem.Content, so selectedItem must not be null.
            bpm.Parameters.Add("id");
            bpm.Parameters.Add(selectedItem.Content);

            bpm.Parameters.Add("ean");
            bpm.Parameters.Add(itemCode);
            BookingDetails bookingRetrieved = this.SendMessage(bpm, null);
            // The reply is only checked when the send itself reported success.
            if (SendProcessOk)
            {
                // Only a code of exactly 1 counts as success: null, 0 or 2 all set SendProcessOk
                // to false.
                if (!bookingRetrieved.ReturnedCode.HasValue || bookingRetrieved.ReturnedCode != 1)
                {
                    SendProcessOk = false;
                }
            }
            return bookingRetrieved;
        }

        public BookingDetails IsBookingAlreadyOpenned(string bookingCode)
        {
            // This uses its own root and no action, so only the booking code pair carries data.
            BasicPostMessage bpm = BuildMessageParameter(bookingCode, string.Empty, "IsBookingOpenned");
            return this.SendMessage(bpm, null);
        }

        public BookingDetails LinkFollowingCardToSkimanSheet(string skimanSheetCode, string followingCardNumber, string customerCode)
        {
            // The booking code is sent empty. The "xmlMainTag" pair names PoiRes even though the
            // root here is LinkFollowingCard.
            BasicPostMessage bpm = BuildMessageParameter(string.Empty, skimanSheetCode, "LinkFollowingCard");
            bpm.Parameters.Add("idCarte");
            bpm.Parameters.Add(followingCardNumber);
            bpm.Parameters.Add("codeClient");
            bpm.Parameters.Add(customerCode);
            bpm.Parameters.Add("xmlMainTag");
            bpm.Parameters.Add("PoiRes");
            return this.SendMessage(bpm, null);
        }
        /// <summary>
        /// The reply is discarded, so the outcome is only visible through whatever state the base
        /// class keeps.
        /// </summary>
        public void DeleteSkimanSheet(string skimanSheetCode)
        {
            BasicPostMessage bpm = BuildMessageParameter(string.Empty, skimanSheetCode, "DeleteSkimanSheet");
            bpm.Parameters.Add("xmlMainTag");
            bpm.Parameters.Add("PoiRes");
            this.SendMessage(bpm, null);
        }

        public BookingDetails DeleteSkimanSheetItem(string skimanSheetCode, string itemCode)
        {
            // The "suppr" action on the PoiRes root removes the item whose EAN is appended below.
            BasicPostMessage bpm = BuildMessageParameter(string.Empty, skimanSheetCode, "PoiRes", "suppr");
            // Add item EAN
            bpm.Parameters.Add("ean");
            bpm.Parameters.Add(itemCode);
            BookingDetails bookingRetrieved = this.SendMessage(bpm, null);
            if (SendProcessOk)
            {
                // This check is looser than the one in LinkBookingWithItem: only null or negative
                // codes fail. For example, -1 clears SendProcessOk, while 0 leaves it true.
                if (bookingRetrieved.ReturnedCode == null || bookingRetrieved.ReturnedCode < 0)
                {
                    SendProcessOk = false;
                }
            }
            return bookingRetrieved;
        }

        public BookingDetails ValidSkimanSheet(string bookingCode, string skimanSheetCode, bool OutputSkimanSheet = false)
        {
            BasicPostMessage bpm = BuildMessageParameter(bookingCode, skimanSheetCode, "PoiRes", "valide");
            // The Output=1 pair is appended only when asked for, so by default the validation
            // request carries just the booking and sheet codes.
            if (OutputSkimanSheet)
            {
                bpm.Parameters.Add("Output");
                bpm.Parameters.Add("1");
            }

            return this.SendMessage(bpm, null);
        }

        /// <summary>
        /// Skiman v1.1 c.f. doc "Description de la fonction de traitement sur objet skiman sur listing"
        /// </summary>
        private BasicPostMessage BuildMessageParameter(string bookingCode, string skimanSheetCode, string msgFlag = "PoiRes", string msgAction = "")
        {
            // Skiman message format parameter
            return new BasicPostMessage
            {
                Root = msgFlag,
                ActionName = msgAction,
                Parameters = new List<string>
                {
                    "codeResa",
                    bookingCode,
                    "codeFicheSkiman",
                    skimanSheetCode
                }
            };
        }

        /// <summary>
        /// Décode les balises se trouvant dans les Content et NameCateg des objets Item.
        /// </summary>
        public void DecodeBookingDetails(BookingDetails bookingDetails)
        {
            // A lookup table of five entity sequences and the characters they stand for, rebuilt
            // on each call.
            Dictionary<string, string> skimanXmlTags = new Dictionary<string, string>
            {
                {"&acute;", "'"},
                {"&quot;", "\""},
                {"&lt;", "<"},
                {"&gt;", ">"},
                {"&amp;", "&"}
            };
            // Remplacement sur les item
            foreach (BookingDetailsItem item in bookingDetails.BookingItems)
            {
                // Replacements are applied one key at a time to the already changed text, so each
                // item's strings are rewritten in place.
                foreach (var tag in skimanXmlTags)
                {
                    // Content is replaced without a null check and must be non-null. NameCateg is
                    // skipped when null or empty.
                    item.Content = item.Content.Replace(tag.Key, tag.Value);
                    if (!string.IsNullOrEmpty(item.NameCateg))
                    {
                        item.NameCateg = item.NameCateg.Replace(tag.Key, tag.Value);
                    }
                }
            }
        }


    }
}
