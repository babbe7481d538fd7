/*
 * Customer record exchanged as CustomerData XML, whose name setters normalize input. Lastname is
 * stored upper-cased and Firstname is passed through UppercaseFirstChar; null or empty input
 * becomes empty. FullName and the DisplayCity flags are computed on read, and a copy constructor
 * duplicates the fields into a new instance.
 */
using ZenraDor.Helpers;
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

namespace ZenraDor.Entities.CustomerDetails
{
    [XmlTypeAttribute("CustomerData")]
    public class CustomerEntity
    {
        private string lastname;
        private string firstname;

        public CustomerEntity()
        {
        }

        /// <summary>
        /// Fields are reassigned through the setters, so the names are normalized again. Country is
        /// a class, so the copy shares the same CountryEntity instance. EmailPasseRegex is not
        /// copied and stays null.
        /// </summary>
        public CustomerEntity(CustomerEntity srcCustomer)
        {
            Code = srcCustomer.Code;
            Firstname = srcCustomer.Firstname;
            Lastname = srcCustomer.Lastname;
            Address = srcCustomer.Address;
            ZipCode = srcCustomer.ZipCode;
            Email = srcCustomer.Email;
            City = srcCustomer.City;
            Country = srcCustomer.Country;
            PhoneNumber = srcCustomer.PhoneNumber;
        }

        #region Properties

        [XmlElement("CustomerCode")]
        public string Code{ get; set; }

        [XmlElement("CustomerSurname")]
        public string Lastname
        {
            get{ return lastname; }
            set{ lastname = string.IsNullOrEmpty(value) ? string.Empty : value.ToUpper(); }
        }

        [XmlElement("CustomerName")]
        public string Firstname
        {
            get { return firstname; }
            set { firstname = string.IsNullOrEmpty(value) ? string.Empty : value.UppercaseFirstChar(); }
        }

        public string FullName
        {
            get
            {
                string firstnameLocal = (Firstname ?? string.Empty).Trim();

                // Example: a 12-letter first name, Abcdefghijkl, keeps its first 10 letters and
                // gains a dot, giving Abcdefghij. followed by a space and the last name.
                if (firstnameLocal.Length > 10)
                {
                    firstnameLocal = firstnameLocal.Remove(10) + ".";
                }
                return firstnameLocal + " " + Lastname;
            }
        }

        [XmlElement("CustomerAddress")]
        public string Address{ get; set; }

        [XmlElement("CustomerZipCode")]
        public string ZipCode { get; set; }

        [XmlElement("CustomerEmail")]
        public string Email{ get; set; }

        [XmlElement("CustomerEmailPasseLeRegex")]
        public string EmailPasseRegex { get; set; }

        [XmlElement("CustomerPhoneNumer")]
        public string PhoneNumber{ get; set; }

        [XmlElement("CustomerCity")]
        public string City { get; set; }

        [XmlElement("CountryItem")]
        public CountryEntity Country { get; set; }

        public bool DisplayCityList
        {
            // True only for a five-character zip such as 12345 with a country that
            // CountryHelper.IsLaFrance accepts. A four-character zip or any other country gives
            // false, and DisplayCityText shows the opposite.
            get { return !string.IsNullOrEmpty(ZipCode) && ZipCode.Length == 5 && CountryHelper.IsLaFrance(Country); }
        }

        public bool DisplayCityText
        {
            get { return !DisplayCityList; }
        }

        
        #endregion

    }
}
