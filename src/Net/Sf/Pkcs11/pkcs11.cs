/*
 * Holds PKCS#11 data types: a pairing of a public and a private key, and an attribute holding a
 * boolean value. BooleanAttribute stores its value, marks itself assigned when set and converts to
 * and from the one-byte form used for the attribute's raw value.
 */
using Net.Sf.Pkcs11.Objects;
using Net.Sf.Pkcs11;

namespace Net.Sf.Pkcs11
{
    public class KeyPair
    {
        private PublicKey pubKey;
        private PrivateKey privKey;

        public KeyPair(PublicKey publicKey,PrivateKey privateKey)
        {
            pubKey = publicKey;
            privKey = privateKey;
        }

        public PublicKey PublicKey
        {
            get {return pubKey;}
        }

        public PrivateKey PrivateKey
        {
            get{return privKey;}
        }
    
    }
}


namespace Net.Sf.Pkcs11.Objects
{
    public class BooleanAttribute : P11Attribute
    {
        private bool val_;

        internal BooleanAttribute(uint type)
            :
            base(type)
        {
        }

        internal BooleanAttribute(Wrapper.CKA type)
            :
            base((uint)type)
        {
        }

        internal BooleanAttribute(Wrapper.CK_ATTRIBUTE attr)
            :
            base(attr)
        {
        }


        public bool Value
        {
            get
            {
                return val_;
            }
            set
            {
                val_ = value;
                // Marks the attribute assigned whenever a value is set, including by Decode.
                IsAssigned = true;
                               
            }
        }


        public override byte[] Encode()
        {
            byte[] encodedVal = new byte[1]; // 0 or 1 on one byte.
            encodedVal[0] = (byte)(Value ? 1 : 0);

            return encodedVal;
        }

        /// <summary>
        /// Only a first byte of exactly 1 decodes as true, and any other value decodes as false. An
        /// empty array throws IndexOutOfRangeException.
        /// </summary>
        public override void Decode(byte[] val)
        {
            Value = (val[0] == 1);
        }

        public override string ToString()
        {
            return string.Format("CKA_BOOL value:{0}", val_);
        }

        protected override P11Attribute GetCkLoadedCopy()
        {
            // Builds a new attribute from this one's CK_ATTRIBUTE and does not copy val_.
            return new BooleanAttribute(CK_ATTRIBUTE);
        }
    }
}
