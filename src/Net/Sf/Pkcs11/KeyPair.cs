/*
 * Holds a PKCS#11 public key object and private key object together; both are set once by the
 * constructor and exposed read-only.
 */
using Net.Sf.Pkcs11.Objects;

namespace Net.Sf.Pkcs11
{
    public class KeyPair
    {
        PublicKey pubKey;
        PrivateKey privKey;
        public PublicKey PublicKey { get { return pubKey; } }
        public PrivateKey PrivateKey { get { return privKey; } }

        public KeyPair(PublicKey publicKey, PrivateKey privateKey)
        {
            pubKey = publicKey;
            privKey = privateKey;
        }
    }
}
