/*
 * Newtonsoft-mapped shapes for a Firebase Cloud Messaging v1 send request and its reply.
 * RequestPayload wraps one Message, and Send serializes the whole payload once per device after
 * overwriting Message.Token with that device's token. DeviceDescriptor pairs a device id with its
 * token, so per-device outcomes can be reported and dead tokens deleted.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Threading.Tasks;
using Newtonsoft.Json;

namespace QuaraRio;
public partial class FirebaseNotificationClient
{

    public class RequestPayload
    {
        /// <summary>
        /// Written as FCM's "validate_only", which asks the service to check the message without
        /// delivering it.
        /// </summary>
        [JsonProperty("validate_only")]
        public bool  DryRun { get; set; }

        [JsonProperty("message")]
        public Message Message  { get; set; }
        /// <summary>
        /// Id and Created have no JsonProperty, so Newtonsoft writes them under their own property
        /// names.
        /// </summary>
        public string Id        { get; set; }
        public DateTime? Created { get; set; }
    }

    public class Message
    {

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("data")]
        public Dictionary<string, string> Data { get; set; }

        [JsonProperty("notification")]
        public Notification Notification { get; set; }

        /// <summary>
        /// Send replaces this for every device, so after a send it holds the last device's token.
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("topic")]
        public string Topic { get; set; }

        [JsonProperty("condition")]
        public string Condition { get; set; }
    }

    public class Notification
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("body")]
        public string Body { get; set; }
    }

    public class Result
    {
        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("message_id")]
        public string MessageId { get; set; }
    }

    public class FirebaseResponse
    {
        /// <summary>
        /// Lower-case name matches the "name" field of the send reply directly.
        /// </summary>
        public string name { get; set; }
    }

    public class DeviceDescriptor
    {
        public Guid DeviceId { get; set; }
        public string Token { get; set; }
    }
}
