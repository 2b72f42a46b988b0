/*
 * Deserialization target: an OData context string plus a list of Event365 items.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZenvaVia
{
    public class Event365Collection
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }

        public List<Event365> value { get; set; }
    }
}
