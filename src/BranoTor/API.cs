/*
 * Plain data classes that a JSON serializer fills from response bodies: a paged directory search
 * result with nested matches, entities and contacts, and an identifier with a timestamp returned
 * after creating an invoice.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Net.Http;
using System.Runtime.InteropServices.ComTypes;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Net.Http.Json;
using System.Net.Http.Headers;

namespace BranoTor {
	public class DirectoryParticipantResponse {
		public string version { get; set; }

		/// <summary>
		/// JsonProperty comes from Newtonsoft.Json, so these hyphenated key mappings apply only
		/// when that library deserializes; unattributed properties bind by name.
		/// </summary>
		[JsonProperty("total-result-count")]
		public int totalresultcount { get; set; }

		[JsonProperty("used-result-count")]
		public int usedresultcount { get; set; }

		[JsonProperty("result-page-index")]
		public int resultpageindex { get; set; }

		[JsonProperty("result-page-count")]
		public int resultpagecount { get; set; }

		[JsonProperty("first-result-index")]
		public int firstresultindex { get; set; }

		[JsonProperty("last-result-index")]
		public int lastresultindex { get; set; }

		[JsonProperty("query-terms")]
		public string queryterms { get; set; }

		/// <summary>
		/// Bound as DateTime, so the value must parse as a date, unlike regDate below, which stays
		/// a raw string.
		/// </summary>
		[JsonProperty("creation-dt")]
		public DateTime creationdt { get; set; }

		/// <summary>
		/// Inside this class Match means the nested type below, not the Regex Match from the
		/// imported namespace.
		/// </summary>
		public List<Match> matches { get; set; }

		public class Match {
			public ParticipantID participantID { get; set; }
			public List<DocType> docTypes { get; set; }
			public List<Entity> entities { get; set; }
		}

		public class ParticipantID {
			public string scheme { get; set; }
			public string value { get; set; }
		}

		public class DocType {
			public string scheme { get; set; }
			public string value { get; set; }
		}

		public class Entity {
			/// <summary>
			/// A list, so one entity can carry several names.
			/// </summary>
			public List<Name> name { get; set; }
			public string countryCode { get; set; }
			public List<Identifier> identifiers { get; set; }
			public List<Contact> contacts { get; set; }
			public string regDate { get; set; }
		}

		public class Name {
			public string name { get; set; }
		}

		public class Identifier {
			public string scheme { get; set; }
			public string value { get; set; }
		}

		public class Contact {
			public string type { get; set; }
			public string name { get; set; }
			public string phone { get; set; }
			public string email { get; set; }
		}
	}

	public class CreatePeppolInvoiceResponse {
		public Guid Id { get; set; }
		public DateTime Moment { get; set; }
	}
}
