/*
 * Defines two mutable records: a reward with a language, description, point count, value and
 * reference, and a voucher that can carry one such reward along with its dates, amounts, barcode
 * and user data. Each property only reads or writes its field, with no validation, so ranges and
 * relations between fields are left to callers. A voucher's dates start at 1 January 1900, and its
 * Reward is null until one is assigned.
 */
using System;
using static QualaLor.Freedelity;

namespace QualaLor
{
    public class retFreedelityReward
    {
        long id;
        /// <summary>
        /// Holds the default value of langue until set, so a reward built without a language
        /// reports that default rather than failing.
        /// </summary>
        langue lang;
        string description;
        /// <summary>
        /// Points and Valeur are independent: nothing here ties one to the other or rejects
        /// negative values.
        /// </summary>
        int points;
        /// <summary>
        /// Valeur is a double, so amounts are binary floating point. A value such as 0.1 is not
        /// stored exactly, and sums can drift by tiny fractions.
        /// </summary>
        double valeur;
        string reference;

        public retFreedelityReward() { }

        public long Id
        {
            get { return id; }
            set { id = value; }
        }

       
        public langue Lang
        {
            get { return lang; }
            set { lang = value; }
        }

      
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

      
        public int Points
        {
            get { return points; }
            set { points = value; }
        }

       
        public double Valeur
        {
            get { return valeur; }
            set { valeur = value; }
        }

       
        public string Reference
        {
            get { return reference; }
            set { reference = value; }
        }
    }

    public class retFreedelityVoucher
    {
        /// <summary>
        /// Holds a reference to a retFreedelityReward object, not a copy, so a change made through
        /// that reward after assignment shows through this voucher too. It is null until set, so
        /// readers must check before using it.
        /// </summary>
        retFreedelityReward reward;
        long id;
        string name;
        /// <summary>
        /// Storeissueer, Boughtby, Owner and Template are plain long values that are 0 until set;
        /// the class does not look up or check them.
        /// </summary>
        long storeissueer;
        long boughtby;
        long owner;
        long template;
        /// <summary>
        /// All three dates start at 1 January 1900, and nothing requires Validitybegin to come
        /// before Validityend.
        /// </summary>
        System.DateTime created = new DateTime(1900, 1, 1);
        System.DateTime validitybegin = new DateTime(1900, 1, 1);
        System.DateTime validityend = new DateTime(1900, 1, 1);
        double minpurchase;
        bool partialauthorized;
        string barcode;
        /// <summary>
        /// Valeur and Balance are separate values: the class does not lower Balance or keep it
        /// between 0 and Valeur. Minpurchase and Partialauthorized are stored without being applied
        /// to either.
        /// </summary>
        double valeur;
        double balance;
        string userdata1;
        string userdata2;
        string userdata3;
        /// <summary>
        /// Stored flag, not derived from the validity dates or Balance, so it can disagree with
        /// them until a caller updates it.
        /// </summary>
        bool isvalid;

        public retFreedelityVoucher() { }

        public retFreedelityReward Reward
        {
            get { return reward; }
            set { reward = value; }
        }

        public long Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public long Storeissueer
        {
            get
            {
                return storeissueer;
            }
            set
            {
                storeissueer = value;
            }
        }

        public long Boughtby
        {
            get
            {
                return boughtby;
            }
            set
            {
                boughtby = value;
            }
        }

        public long Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }

        public long Template
        {
            get
            {
                return template;
            }
            set
            {
                template = value;
            }
        }

       
        public DateTime Created
        {
            get { return created; }
            set { created = value; }
        }

       
        public DateTime Validitybegin
        {
            get { return validitybegin; }
            set { validitybegin = value; }
        }

      
        public DateTime Validityend
        {
            get { return validityend; }
            set { validityend = value; }
        }

       
        public double Minpurchase
        {
            get { return minpurchase; }
            set { minpurchase = value; }
        }

        
        public bool Partialauthorized
        {
            get { return partialauthorized; }
            set { partialauthorized = value; }
        }

      
        public string Barcode
        {
            get { return barcode; }
            set { barcode = value; }
        }

       
        public double Valeur
        {
            get { return valeur; }
            set { valeur = value; }
        }

       
        public double Balance
        {
            get { return balance; }
            set { balance = value; }
        }

        
        public string Userdata1
        {
            get { return userdata1; }
            set { userdata1 = value; }
        }

        
        public string Userdata2
        {
            get { return userdata2; }
            set { userdata2 = value; }
        }

       
        public string Userdata3
        {
            get { return userdata3; }
            set { userdata3 = value; }
        }

       
        public bool Isvalid
        {
            get { return isvalid; }
            set { isvalid = value; }
        }
    }
}
