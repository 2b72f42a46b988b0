/*
 * A notification carrying message text, a BundleId and named parameters of any type.
 */
using System.Collections.Generic;

namespace CalvoRia
{
    public class SocketNotification
    {
        public string Message { get; set; }
        public string BundleId { get; set; }
        public Dictionary<string, object> DicoParams { get; set; }
    }
}
