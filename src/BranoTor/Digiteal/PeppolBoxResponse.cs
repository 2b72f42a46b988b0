/*
 * Returns a box query result: an error text, a count and a list of nested PeppolDocument entries,
 * each with an id, a timestamp, a provider, a message and a recipient identifier.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BranoTor.Digiteal
{
    public class PeppolBoxResponse
    {
        public PeppolBoxResponse()
        {
        }

        public string Error { get; set; }

        public int Count { get; set; }
        /// <summary>
        /// Starts null, since the constructor does not create the list.
        /// </summary>
        public List<PeppolDocument> Documents { get; set; }


        public class PeppolDocument
        {
            public PeppolDocument()
            {
            }

            public Guid Id { get; set; }

            public DateTime Moment { get; set; }

            public string Provider { get; set; }

            public string Message { get; set; }

            public string PeppolRecipientId { get; set; }
        }
    }
}
