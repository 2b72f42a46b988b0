/*
 * Data shapes for an OAuth2 token exchange: a request carries a Guid, a token kind and a hash, and
 * a response carries an error text and a token.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Threading.Tasks;
using System.Data.SqlClient;

namespace QuaraRio;

public partial class FirebaseNotificationClient
{
    public enum Oauth2TokenEnum
    {
        GooglePenguin,
    }
    
    public class Oauth2TokenRequest
    {
        public Guid Guid { get; set; }
        public Oauth2TokenEnum Oauth2TokenType { get; set; }
        public string Hash { get; set; }
    }    
    
    public class Oauth2TokenResponse
    {
        public string Error { get; set; }
        public string Token { get; set; }
    }
}
