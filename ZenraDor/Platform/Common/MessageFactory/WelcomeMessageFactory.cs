/*
 * Builds booking requests from free user input and sends them to the server. The input is sorted
 * into exactly one field: email, phone, or name or voucher. A check request sends a code and a
 * check type as they are, without that sorting.
 */
using ZenraDor.Entities.WelcomeCustomer;
using ZenraDor.Entities.WelcomeCustomer.Message;
using ZenraDor.Helpers;
using System.Text.RegularExpressions;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class WelcomeMessageFactory : MessageFactory<BookingPostMsg, BookingCollection>
    {
        public WelcomeMessageFactory() : base()
        {
        }

        /// <summary>
        /// Sends an empty action name; the web variant differs only by sending "web".
        /// </summary>
        public BookingCollection GetBookingCollection(string inputData)
        {                        
            BookingPostMsg blMsg = BuildMessageParameter(inputData);            

            return SendMessage(blMsg);
        }

        public BookingCollection GetWebBookingCollection(string inputData)
        {
            BookingPostMsg blMsg = BuildMessageParameter(inputData, "web");

            return SendMessage(blMsg);
        }

        /// <summary>
        /// The code goes out unclassified, and the check type is used directly as the action name.
        /// </summary>
        public BookingCollection CheckBooking(string sCode, string sCheckType)
        {
            BookingPostMsg blMsg = new BookingPostMsg
            {
                ActionName = sCheckType,
                sCode = sCode
            };

            return SendMessage(blMsg);
        }


        private BookingPostMsg BuildMessageParameter(string userInput, string sAction="")
        {
            BookingPostMsg blMsg = new BookingPostMsg()
            {                
                ActionName = sAction
            };

            // The email pattern is tested first, so input that matches both patterns is sent as an
            // email; Multiline lets the phone pattern's anchors match at line breaks.
            if (Regex.IsMatch(userInput, RegexHelper.EmailPatern))
            {
                blMsg.email = userInput;
            }
            else if (Regex.IsMatch(userInput, RegexHelper.PhonePatern, RegexOptions.Multiline))
            {
                blMsg.phone = userInput;

            }
            else
            {
                // Anything that is neither an email nor a phone number lands here.
                blMsg.nameOrVoucher = userInput;
            }
            return blMsg;
        }
    }
}
