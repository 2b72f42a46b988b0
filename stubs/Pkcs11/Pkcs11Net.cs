/*
 * Stand-in for the pieces of the pkcs11net library (Net.Sf.Pkcs11) that src/Net/Sf/Pkcs11 and
 * eId use; the library is not served. An attribute keeps its type and encoded value.
 */
using System;

namespace Net.Sf.Pkcs11
{
    public class TokenException : Exception
    {
        public TokenException(string message, Exception inner = null) : base(message, inner) { }
    }
}

namespace Net.Sf.Pkcs11.Wrapper
{
    public enum CKA : uint { }

    public struct CK_ATTRIBUTE
    {
        public uint type;
        public byte[] value;
    }
}

namespace Net.Sf.Pkcs11.Objects
{
    public class PublicKey { }

    public class PrivateKey { }

    public abstract class P11Attribute
    {
        private readonly uint type;

        protected P11Attribute(uint type) { this.type = type; }

        protected P11Attribute(Wrapper.CK_ATTRIBUTE attr) : this(attr.type)
        {
            if (attr.value != null) Decode(attr.value);
        }

        public bool IsAssigned { get; set; }

        public Wrapper.CK_ATTRIBUTE CK_ATTRIBUTE => new Wrapper.CK_ATTRIBUTE { type = type, value = IsAssigned ? Encode() : null };

        public abstract byte[] Encode();
        public abstract void Decode(byte[] val);
        protected abstract P11Attribute GetCkLoadedCopy();
    }
}
