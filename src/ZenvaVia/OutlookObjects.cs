/*
 * Defines JSON-mapped shapes for an OData response: a wrapper around a contact list, and a
 * date-time paired with a time zone name that is stored in UTC and read back as local time.
 */
using System;
using System.Collections.Generic;

namespace ZenvaVia
{
    public class Contact365Collection
    {
        [Newtonsoft.Json.JsonProperty("@odata.context")]
        public string odatacontext { get; set; }

        public List<Contact365> value { get; set; }

        public Contact365Collection()
        {
        }
    }

    public class DateTimeTimeZone365
    {
        public DateTime dateTime { get; set; }

        public string timeZone { get; set; }

        /// <summary>
        /// JsonIgnore keeps this local-time view out of the serialized JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public DateTime Value
        {
            get
            {
                return this.dateTime.ToLocalTime();
            }
        }

        public DateTimeTimeZone365()
        {
        }

        public DateTimeTimeZone365(DateTime dateTime)
        {
            // Converting to UTC first keeps the stored value consistent with the "UTC" label set
            // below.
            this.dateTime = dateTime.ToUniversalTime();
            this.timeZone = "UTC";
        }
    }
}
