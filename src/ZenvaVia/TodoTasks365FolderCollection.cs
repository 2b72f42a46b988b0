/*
 * Deserialisation target for a JSON list of folder entries; JsonProperty maps the @odata.context
 * and @odata.etag keys, which are not valid C# identifiers, onto odatacontext and odataetag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenvaVia
{
    public class TodoTasks365FolderCollection
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }

        public List<Value> value { get; set; }

        public class Value
        {
            [JsonProperty("@odata.etag")]
            public string odataetag { get; set; }

            public string displayName { get; set; }

            public string id { get; set; }

            public bool isOwner { get; set; }

            public bool isShared { get; set; }

            public string wellknownListName { get; set; }
        }
    }
}
