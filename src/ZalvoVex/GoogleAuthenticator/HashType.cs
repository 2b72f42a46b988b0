/*
 * Names three hash algorithms, with fixed numeric values zero to two.
 */
namespace ZalvoVex.GoogleAuthenticator
{
    public enum HashType
    {
        SHA1 = 0,
        SHA256 = 1,
        SHA512 = 2
    }
}
