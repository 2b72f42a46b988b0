/*
 * Holds one customer record as a set of mutable values: identity, contact details, consent flags,
 * address, loyalty data and points. Each property only reads and writes its own field, with no
 * checks or side effects, so values are kept exactly as assigned, including null or negative ones.
 * Fields that are never assigned keep their starting values: null for strings, 0 or false for
 * numbers and flags, and 1 January 1900 for the three dates.
 */
using System;
using static QualaLor.Freedelity;

namespace QualaLor
{
    /// <summary>
    /// No member depends on another, so the record can be filled property by property in any order
    /// after the empty constructor runs.
    /// </summary>
    public class retFreedelityCustomer
    {
        
        long id;
        string customerKey;
        /// <summary>
        /// IsNew, HasPhone and HasEmail are stored flags, not worked out from other fields. Setting
        /// Phone or Email leaves HasPhone and HasEmail unchanged, so a caller that changes one must
        /// keep the other in step itself.
        /// </summary>
        bool isNew;
        bool hasPhone;
        bool hasEmail;
        string name;
        string firstName;
        string sex;
        /// <summary>
        /// Starts at 1 January 1900 rather than DateTime.MinValue, so code testing whether a birth
        /// date was ever set has to compare against that date. The same start value is used for
        /// lastBought and joined.
        /// </summary>
        System.DateTime birthDate = new DateTime(1900, 1,1);
        string remarks;
        /// <summary>
        /// The three Allow flags are separate from SendEmail, SendSms and SendMail below. No member
        /// links them, so a record can hold SendEmail true while AllowEmail is false.
        /// </summary>
        bool allowPhone;
        bool allowMailing;
        bool allowEmail;
        System.DateTime lastBought = new DateTime(1900, 1,1);
        System.DateTime joined = new DateTime(1900, 1,1);
        string phone;
        string email;
        /// <summary>
        /// Stored as given; nothing in the class increments or resets this count.
        /// </summary>
        int emailErrors;
        string city;
        string postal;
        string street;
        string box;
        string number;
        string customField1;
        string customField2;
        string customField3;
        /// <summary>
        /// Holds the default value of the langue type until a value is assigned.
        /// </summary>
        langue lang;
        string loyalty;
        string vat;
        string company;
        string source;
        string cardNumber;
        string country;
        long parent;
        /// <summary>
        /// No range check is made, so a negative point total is stored as given.
        /// </summary>
        int points;

        public retFreedelityCustomer() { }

        public long Id
        {
            get { return id; }
            set { id = value; }
        }

     
        public string CustomerKey
        {
            get { return customerKey; }
            set { customerKey = value; }
        }

       
        public bool IsNew
        {
            get { return isNew; }
            set { isNew = value; }
        }
        public bool HasPhone
        {
            get { return hasPhone; }
            set { hasPhone = value; }
        }
       
        public bool HasEmail
        {
            get { return hasEmail; }
            set { hasEmail = value; }
        }
      
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

       
        public string FirstName
        {
            get { return firstName; }
            set { firstName = value; }
        }
     
        public string Sex
        {
            get { return sex; }
            set { sex = value; }
        }

      
        public DateTime BirthDate
        {
            get { return birthDate; }
            set { birthDate = value; }
        }

       
        public string Remarks
        {
            get { return remarks; }
            set { remarks = value; }
        }

       
        public bool AllowPhone
        {
            get { return allowPhone; }
            set { allowPhone = value; }
        }

     
        public bool AllowMailing
        {
            get { return allowMailing; }
            set { allowMailing = value; }
        }

        
        public bool AllowEmail
        {
            get { return allowEmail; }
            set { allowEmail = value; }
        }

       
        public DateTime LastBought
        {
            get { return lastBought; }
            set { lastBought = value; }
        }

      
        public DateTime Joined
        {
            get { return joined; }
            set { joined = value; }
        }

        
        public string Phone
        {
            get { return phone; }
            set { phone = value; }
        }

        
        public string Email
        {
            get { return email; }
            set { email = value; }
        }

       
        public int EmailErrors
        {
            get { return emailErrors; }
            set { emailErrors = value; }
        }

      
        public string City
        {
            get { return city; }
            set { city = value; }
        }

      
        public string Postal
        {
            get { return postal; }
            set { postal = value; }
        }

      
        public string Street
        {
            get { return street; }
            set { street = value; }
        }

       
        public string Box
        {
            get { return box; }
            set { box = value; }
        }

        
        public string Number
        {
            get { return number; }
            set { number = value; }
        }

       
        public string CustomField1
        {
            get { return customField1; }
            set { customField1 = value; }
        }

        
        public string CustomField2
        {
            get { return customField2; }
            set { customField2 = value; }
        }

        
        public string CustomField3
        {
            get { return customField3; }
            set { customField3 = value; }
        }

      
        public langue Lang
        {
            get { return lang; }
            set { lang = value; }
        }

       
        public string Loyalty
        {
            get { return loyalty; }
            set { loyalty = value; }
        }

       
        public string Vat
        {
            get { return vat; }
            set { vat = value; }
        }

       
        public string Company
        {
            get { return company; }
            set { company = value; }
        }

       
        public string Source
        {
            get { return source; }
            set { source = value; }
        }

       
        public string CardNumber
        {
            get { return cardNumber; }
            set { cardNumber = value; }
        }

     
        public string Country
        {
            get { return country; }
            set { country = value; }
        }

       
        public long Parent
        {
            get { return parent; }
            set { parent = value; }
        }

       
        public int Points
        {
            get { return points; }
            set { points = value; }
        }

        /// <summary>
        /// These auto-properties have no field declared above; like the other flags, they start as
        /// false.
        /// </summary>
        public bool SendEmail { get; set; }
        public bool SendSms { get; set; }
        public bool SendMail { get; set; }

    }
}
