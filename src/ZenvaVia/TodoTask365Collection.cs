using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenvaVia
{
    public class TodoTask365Collection
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }

        public List<TodoTask365> value { get; set; }
    }
}
