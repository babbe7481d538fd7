/*
 * Describes one return-control result received as a PoiRet XML element: customer identity, the
 * scanned item and its label, category and size, a nullable feu code, item counts, items not
 * returned, rent sheets, a post-it, a cancel message, an error and two warning texts. Alongside
 * these it holds display state (colours, header and visibility flags) and computes margins, a
 * scale and warning text from PostIt, IsHeader and IsItmPaidVisible. Setters store only changed
 * values and call OnPropertyChanged; some also announce dependent computed properties. Get-only
 * properties are left out by XmlSerializer.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;
using Xamarin.Forms;

namespace ZenraDor.Entities.ReturnControl
{
    [XmlType("PoiRet")]
    public class ReturnControlEntity : BaseEntity
    {
        #region Attributes
        private string customerFullName;
        private ReturnControlItmEntity item;
        private string itemName;
        private string itemCategory;
        private string itemSize;
        private int? itemColorCode;
        private Color backgroundColor;

        private string rentedItemCount;
        private string returnedItemCount;
        private string leftItemCount;
        private string paidItemCount;

        private List<ReturnControlItmNotReturned> lstItmNotReturned;

        private string postIt;

        private bool isPostItVisible;

        /// <summary>
        /// Reuses the BasicGetMessage type, so a whole message can be nested under the annule
        /// element.
        /// </summary>
        private BasicGetMessage cancelMessage;
        private string comment;

        private bool isHeader;

        private List<RentSheetEntity> rentSheets;

        private Thickness leftItmMargin;
        private Thickness paidItemMargin;

        private string itmPaidImgSrc;
        private bool isItmPaidVisible;
        private Thickness itmPaidMargin;

        private Thickness postItMargin;
        private double postItScale;

        private Thickness actionMargin;

        private Color startGradientColor;
        private Color endGradientColor;

        /// <summary>
        /// No access modifier, so this field is private by default like the others.
        /// </summary>
        ErrorEntity returnedError;

        private string warningScrappedItem;
        private string warningOutdatedItem;
        #endregion

        #region Constructor
        public ReturnControlEntity()
        {
        }
        #endregion

        #region Accessors and mutators
        /// <summary>
        /// The customer identity arrives as one identite string; nothing here splits it into parts.
        /// </summary>
        [DataMember]
        [XmlElement("identite")]
        public string CustomerFullName
        {
            get { return customerFullName; }
            set
            {
                if (customerFullName != value)
                {
                    customerFullName = value;
                    OnPropertyChanged("CustomerFullName");
                }
            }
        }

        /// <summary>
        /// The scanned item, including its nested rent sheet, read from the Itm element.
        /// </summary>
        [DataMember]
        [XmlElement("Itm")]
        public ReturnControlItmEntity Item
        {
            get { return item; }
            set
            {
                if (item != value)
                {
                    item = value;
                    OnPropertyChanged("Item");
                }
            }
        }

        [DataMember]
        [XmlElement("lib")]
        public string ItemName
        {
            get { return itemName; }
            set
            {
                if (itemName != value)
                {
                    itemName = value;
                    OnPropertyChanged("ItemName");
                }
            }
        }

        [DataMember]
        [XmlElement("categ")]
        public string ItemCategory
        {
            get { return itemCategory; }
            set
            {
                if (itemCategory != value)
                {
                    itemCategory = value;
                    OnPropertyChanged("ItemCategory");
                }
            }
        }

        [DataMember]
        [XmlElement("taille")]
        public string ItemSize
        {
            get { return itemSize; }
            set
            {
                if (itemSize != value)
                {
                    itemSize = value;
                    OnPropertyChanged("ItemSize");
                }
            }
        }

        /// <summary>
        /// Nullable so the feu element may be absent. The lifted != treats null and a number as
        /// different and two nulls as equal, so going from null to null raises nothing.
        /// </summary>
        [DataMember]
        [XmlElement("feu")]
        public int? ItemColorCode
        {
            get { return itemColorCode; }
            set
            {
                if (itemColorCode != value)
                {
                    itemColorCode = value;
                    OnPropertyChanged("ItemColorCode");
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

        /// <summary>
        /// The counts are strings as received, not numbers; nothing here adds them up or checks
        /// that they agree. LeftItemCount is the only count without an XmlElement mapping.
        /// </summary>
        [DataMember]
        [XmlElement("nbArtLou")]
        public string RentedItemCount
        {
            get { return rentedItemCount; }
            set
            {
                if (rentedItemCount != value)
                {
                    rentedItemCount = value;
                    OnPropertyChanged("RentedItemCount");
                }
            }
        }

        [DataMember]
        [XmlElement("nbArtRet")]
        public string ReturnedItemCount
        {
            get { return returnedItemCount; }
            set
            {
                if (returnedItemCount != value)
                {
                    returnedItemCount = value;
                    OnPropertyChanged("ReturnedItemCount");
                }
            }
        }

        [DataMember]
        public string LeftItemCount
        {
            get { return leftItemCount; }
            set
            {
                if (leftItemCount != value)
                {
                    leftItemCount = value;
                    OnPropertyChanged("LeftItemCount");
                }
            }
        }

        [DataMember]
        [XmlElement("nbArtPay")]
        public string PaidItemCount
        {
            get { return paidItemCount; }
            set
            {
                if (paidItemCount != value)
                {
                    paidItemCount = value;
                    OnPropertyChanged("PaidItemCount");
                }
            }
        }


        /// <summary>
        /// Serialized as an ArtsNonRet wrapper holding one Art element per item, matching
        /// ReturnControlItmNotReturned's XML type name.
        /// </summary>
        [DataMember]
        [XmlArray("ArtsNonRet")]
        [XmlArrayItem("Art")]
        public List<ReturnControlItmNotReturned> LstItmNotReturned
        {
            get
            {
                return lstItmNotReturned;
            }
            set
            {
                if (lstItmNotReturned != value)
                {
                    lstItmNotReturned = value;
                    OnPropertyChanged("LstItmNotReturned");
                }
            }
        }

        [DataMember]
        [XmlElement("postIt")]
        public string PostIt
        {
            get
            {
                return postIt;
            }
            // IsPostItVisible and ActionMargin are computed from PostIt, so this setter also
            // announces those two names. Any new property derived from PostIt needs the same.
            set
            {
                if (postIt != value)
                {
                    postIt = value;
                    OnPropertyChanged("PostIt");
                    OnPropertyChanged("IsPostItVisible");
                    OnPropertyChanged("ActionMargin");
                }
            }
        }

        /// <summary>
        /// Get-only and derived: true for any non-empty text, false for null or the empty string.
        /// For example, PostIt "x" gives true.
        /// </summary>
        [DataMember]
        public bool IsPostItVisible
        {
            get
            {
                return !string.IsNullOrEmpty(PostIt);
            }
        }

        [DataMember]
        [XmlElement("annule")]
        public BasicGetMessage CancelMessage
        {
            get
            {
                return cancelMessage;
            }
            set
            {
                if (cancelMessage != value)
                {
                    cancelMessage = value;
                    OnPropertyChanged("CancelMessage");
                }
            }
        }

        [DataMember]
        [XmlElement("comment")]
        public string Comment
        {
            get
            {
                return comment;
            }
            set
            {
                if (comment != value)
                {
                    comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// IsHeader feeds LeftItmMargin, PaidItemMargin and IsActionVisible, which read it each
        /// time they are evaluated.
        /// </summary>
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

        /// <summary>
        /// Serialized as lstFiches with one fiche element per sheet; it stays null until assigned
        /// or deserialized, which HasSeveralRentSheet allows for.
        /// </summary>
        [DataMember]
        [XmlArray("lstFiches")]
        [XmlArrayItem("fiche")]
        public List<RentSheetEntity> RentSheets
        {
            get
            {
                return rentSheets;
            }
            set
            {
                if (rentSheets != value)
                {
                    rentSheets = value;
                    OnPropertyChanged("RentSheets");
                }
            }
        }

        /// <summary>
        /// Thickness takes left, top, right, bottom. A header row gets (-20, 0, 2, 0) and any other
        /// row gets zero on all sides.
        /// </summary>
        [DataMember]
        public Thickness LeftItmMargin
        {
            get
            {
                double leftMarginValue = 0;
                double rightMarginValue = 0;

                if (IsHeader)
                {
                    leftMarginValue = -20;
                    rightMarginValue = 2;
                }

                return new Thickness(leftMarginValue, 0, rightMarginValue, 0);
            }
        }

        /// <summary>
        /// Header rows get (2, 0, -15, 0) and other rows get (5, 0, -5, 0), so both branches use a
        /// negative right margin.
        /// </summary>
        [DataMember]
        public Thickness PaidItemMargin
        {
            get
            {
                double rightMarginValue = 0;
                double leftMarginValue = 0;

                if (IsHeader)
                {
                    rightMarginValue = -15;
                    leftMarginValue = 2;
                }
                else
                {
                    rightMarginValue = -5;
                    leftMarginValue = 5;
                }
                return new Thickness(leftMarginValue, 0, rightMarginValue, 0);
            }
        }

        [DataMember]
        public string ItmPaidImgSrc
        {
            get
            {
                return itmPaidImgSrc;
            }
            set
            {
                if (itmPaidImgSrc != value)
                {
                    itmPaidImgSrc = value;
                    OnPropertyChanged("ItmPaidImgSrc");
                }
            }
        }


        [DataMember]
        public bool IsItmPaidVisible
        {
            get
            {
                return isItmPaidVisible;
            }
            // PostItMargin, PostItScale and ActionMargin all branch on IsItmPaidVisible, so all
            // three names are announced here along with this one.
            set
            {
                if (isItmPaidVisible != value)
                {
                    isItmPaidVisible = value;
                    OnPropertyChanged("IsItmPaidVisible");
                    OnPropertyChanged("PostItMargin");
                    OnPropertyChanged("PostItScale");
                    OnPropertyChanged("ActionMargin");
                }
            }
        }

        /// <summary>
        /// Constant (0, 0, -20, 0), whatever the state.
        /// </summary>
        [DataMember]
        public Thickness ItmPaidMargin
        {
            get
            {
                return new Thickness(0, 0, -20, 0);
            }
        }

        /// <summary>
        /// With the paid marker visible the right margin is -10; without it the right margin is
        /// -64. Left, top and bottom stay 0 in both cases.
        /// </summary>
        [DataMember]
        public Thickness PostItMargin
        {
            get
            {
                double leftMarginValue = 0;
                double rightMarginValue = 0;

                if (IsItmPaidVisible)
                {
                    leftMarginValue = 0;
                    rightMarginValue = -10;
                }
                else
                {
                    leftMarginValue = 0;
                    rightMarginValue = -64;
                }

                return new Thickness(leftMarginValue, 0, rightMarginValue, 0);
            }
        }

        /// <summary>
        /// 0.6 when the paid marker is visible and 0.55 when not; the starting 0 is always
        /// overwritten.
        /// </summary>
        [DataMember]
        public double PostItScale
        {
            get
            {
                double scaleValue = 0;
                if (IsItmPaidVisible)
                {
                    scaleValue = 0.6;
                }
                else
                {
                    scaleValue = 0.55;
                }

                return scaleValue;
            }
        }

        /// <summary>
        /// Each hidden element adds -54 to the right margin. With the paid marker and post-it both
        /// hidden it gives (0, 0, -108, 0); with one hidden, -54; with both visible, 0. It depends
        /// on PostIt and IsItmPaidVisible, whose setters announce it.
        /// </summary>
        [DataMember]
        public Thickness ActionMargin
        {
            get
            {
                double rightMarginValue = 0;
                if (!IsItmPaidVisible)
                {
                    rightMarginValue -= 54;
                }

                if (!IsPostItVisible)
                {
                    rightMarginValue -= 54;
                }

                return new Thickness(0, 0, rightMarginValue, 0);
            }
        }

        [DataMember]
        public Color StartGradientColor
        {
            get
            {
                return startGradientColor;
            }
            set
            {
                if (startGradientColor != value)
                {
                    startGradientColor = value;
                    OnPropertyChanged("StartGradientColor");
                }
            }
        }

        [DataMember]
        public Color EndGradientColor
        {
            get
            {
                return endGradientColor;
            }
            set
            {
                if (endGradientColor != value)
                {
                    endGradientColor = value;
                    OnPropertyChanged("EndGradientColor");
                }
            }
        }

        // For UI only
        public bool HasSeveralRentSheet
        {
            get
            {
                // False when RentSheets is null or holds zero or one sheet; true from two sheets
                // upward.
                return !(RentSheets == null) && RentSheets.Count > 1;
            }
        }

        public bool IsActionVisible
        {
            get
            {
                // The inverse of IsHeader, so header rows never report the action as visible.
                return !IsHeader;
            }
        }

        /// <summary>
        /// HasError counts this as set only when it is non-null with a non-empty Code; an erreur
        /// element with an empty code counts as no error.
        /// </summary>
        [DataMember]
        [XmlElement("erreur")]
        public ErrorEntity ReturnedError
        {
            get
            {
                return returnedError;
            }

            set
            {
                if (returnedError != value)
                {
                    returnedError = value;
                    OnPropertyChanged("ReturnedError");
                }
            }
        }

        [DataMember]
        [XmlElement("msgRebut")]
        public string WarningScrappedItem
        {
            get
            {
                return warningScrappedItem;
            }

            set
            {
                if (warningScrappedItem != value)
                {
                    warningScrappedItem = value;
                    OnPropertyChanged("WarningScrappedItem");
                }
            }
        }

        [DataMember]
        [XmlElement("msgEntretien")]
        public string WarningOutdatedItem
        {
            get
            {
                return warningOutdatedItem;
            }

            set
            {
                if (warningOutdatedItem != value)
                {
                    warningOutdatedItem = value;
                    OnPropertyChanged("WarningOutdatedItem");
                }
            }
        }

        /// <summary>
        /// Empty unless HasWarning holds; otherwise it is the scrapped text plus a newline, then
        /// the outdated text. Scrapped "A" with outdated "B" gives "A\nB"; only "A" gives "A\n"
        /// with a trailing newline; only "B" gives "B". Any error suppresses the whole message.
        /// </summary>
        public string WarningMessage
        {
            get
            {
                string warningMessage = string.Empty;

                if (HasWarning)
                {
                    // Reads the backing fields directly; they hold the same values the properties
                    // return.
                    warningMessage = !string.IsNullOrEmpty(warningScrappedItem)
                        ? warningScrappedItem + "\n"
                        : "";

                    warningMessage += !string.IsNullOrEmpty(warningOutdatedItem)
                        ? warningOutdatedItem
                        : "";
                }

                return warningMessage;
            }
        }

        public bool HasError
        {
            get
            {
                // The null check comes first, so ReturnedError.Code is only read when an error
                // object exists.
                return ReturnedError != null && !string.IsNullOrEmpty(ReturnedError.Code);
            }
        }

        public bool HasWarning
        {
            get
            {
                // Warnings yield to errors. With an error present this is false even if both
                // warning texts are set; without one, either non-empty text makes it true.
                return !HasError && (!string.IsNullOrEmpty(warningScrappedItem) || !string.IsNullOrEmpty(warningOutdatedItem));
            }
        }
        #endregion
    }
}
