/*
 * Settings for Send: target project, bearer token, sender id, timeout in seconds (0 means 10), and
 * the table and column used for token deletion.
 */
namespace QuaraRio;
public partial class FirebaseNotificationClient
{
    public class Ini
    {
        public string FireBaseProject { get; set; }
        public string Oauth2Token { get; set; }
        public string SenderId { get; set; }
        public int Timeout { get; set; }
        public string TokensTable { get; set; }
        /// <summary>
        /// Defaults to "token", the column compared against dead tokens in the delete.
        /// </summary>
        public string TokenIdColumn { get; set; } = "token";
    }
}
