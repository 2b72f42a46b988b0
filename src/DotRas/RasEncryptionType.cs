using System.Runtime.InteropServices;

namespace DotRas
{
    /// <summary>
    /// Specifies the type of encryption supported by an <see cref="RasEntry"/>.
    /// </summary>
    public enum RasEncryptionType : int
    {
        /// <summary>
        /// No encryption is required.
        /// </summary>
        None = 0,

        /// <summary>
        /// If the server refuses to use data encryption, the connection is terminated.
        /// </summary>
        Require = 1,

        /// <summary>
        /// If the server refuses maximum encryption, the connection is terminated.
        /// </summary>
        RequireMax = 2,

        /// <summary>
        /// The server is allowed to encrypt data.
        /// </summary>
        Optional = 3
    }
}
