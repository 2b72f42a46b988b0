/*
 * Models a calendar event that is serialized to and from JSON for the Microsoft Graph events API
 * of the user named in the shared OutlookStatic.Office365GraphParams, and creates, updates, finds
 * and lists such events. Every operation builds a Smtp client from those shared parameters only to
 * get a token, then composes an endpoint URL, opens a request with a UTC time-zone preference, and
 * posts, patches or gets data. Save and SaveAsync report failure by setting LastError and
 * returning null. The static lookups report failure through an out parameter or the second tuple
 * item. Each synchronous method has an async twin that follows the same steps.
 */
using DravaNix;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using static ValreZo.ValreZoClass;

namespace ZenvaVia
{
    public class Event365 : BaseClass365
    {
        #region props
        public string id { get; set; }

        public string subject { get; set; }

        public Body365 body { get; set; }

        public DateTimeTimeZone365 start { get; set; }       

        public DateTimeTimeZone365 end { get; set; }

        public Location location { get; set; }

        public List<Attendee> attendees { get; set; } 

        /// <summary>
        /// Non-nullable flags like this one are never dropped by the null-ignoring serializer, so a
        /// patch always sends their current values, including false when unset.
        /// </summary>
        public bool allowNewTimeProposals { get; set; } = false;

        public Guid? transactionId { get; set; }
        
        /// <summary>
        /// Never serialized. The lookups copy the stored transactionId here and null the property,
        /// so a later Save, which omits nulls, does not send it back.
        /// </summary>
        [JsonIgnore]
        public Guid? transactionIdFoundInEvent;

        public string[] categories { get; set; }

        public bool hideAttendees { get; set; } = false;

        public Smtp.MessageRoot.Message.ImportanceEnum importance { get; set; } = Smtp.MessageRoot.Message.ImportanceEnum.normal;

        public bool isAllDay { get; set; } = false;

        public bool isCancelled { get; set; } = false;

        public bool isDraft { get; set; } = false;

        public bool isOnlineMeeting { get; set; } = false;

        public bool isOrganizer { get; set; } = false;

        public bool isReminderOn { get; set; } = false;


        #endregion



        /// <summary>
        /// Creates the event with a POST when id is empty, or updates it with a PATCH to
        /// events/{id} when id is set. It returns the event parsed from the response rather than
        /// this instance, or null with LastError set.
        /// </summary>
        public Event365 Save(string mercatorId = null, string calendarId = null)
        {
            ManageMercatorId(mercatorId);

            // The client is used only to obtain the access token.
            Smtp smtpOffice365GraphClient = new Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams};

            var tkn = smtpOffice365GraphClient.GetTokenOffice365Graph(out var erreur);

            if (tkn == null)
            {
                LastError = "GetTokenOffice365Graph : " + erreur;
                return null;
            }

            // The trailing slash is needed because the template joins this segment straight onto
            // "events". For example, "abc" gives users/{UserId}/calendars/abc/events, while null
            // or empty gives users/{UserId}/events.
            if (!string.IsNullOrEmpty(calendarId)) calendarId = "calendars/" + calendarId + "/";

            string endpoint = $"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/{calendarId}events";

            if (!string.IsNullOrEmpty(id))
                endpoint += "/" + id;


            var request = OutlookStatic.CreateRequest365(endpoint, tkn);
            // Asks Graph to return start and end in UTC rather than the mailbox time zone.
            request.Headers.Add("Prefer: outlook.timezone=\"UTC\"");

            // Null properties are left out, so a patch touches only the reference-typed fields
            // that have been set.
            string json = JsonConvert.SerializeObject(this, Formatting.None,
                            new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            var retour = request.PostPatchData<Event365>(string.IsNullOrEmpty(id) ? PostPachEnum.post : PostPachEnum.patch, json, out erreur);

            if (erreur != null)
            {
                LastError = erreur;
                return null;
            }

            return retour;

        }

        /// <summary>
        /// Same steps as Save, except that the token and the response arrive as (value, error)
        /// tuples.
        /// </summary>
        public async Task<Event365> SaveAsync(string mercatorId = null, string calendarId=null)
        {
            ManageMercatorId(mercatorId);

            Smtp smtpOffice365GraphClient = new Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams };

            var (tkn, erreur) = await smtpOffice365GraphClient.GetTokenOffice365GraphAsync();

            if (tkn == null)
            {
                LastError = "GetTokenOffice365Graph : " + erreur;
                return null;
            }

            if(!string.IsNullOrEmpty(calendarId)) calendarId = "calendars/"+ calendarId +"/";

            string endpoint = $"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/{calendarId}events";

            if (!string.IsNullOrEmpty(id))
                endpoint += "/" + id;

  
            var request = OutlookStatic.CreateRequest365(endpoint, tkn);
            request.Headers.Add("Prefer: outlook.timezone=\"UTC\"");

            string json = JsonConvert.SerializeObject(this, Formatting.None, 
                            new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });


            var (retour, erreur2) = await request.PostPatchDataAsync<Event365>(string.IsNullOrEmpty(id) ? PostPachEnum.post: PostPachEnum.patch, json);

            if (erreur2 != null)
            {
                LastError = erreur2;
                return null;
            }

            return retour;

        }

        /// <summary>
        /// Finds an event by the value of the extended property identified by idPropMercatorId,
        /// returning the first match or null. It throws when the value is null or whitespace. A
        /// token or request failure returns null with error set. No match returns null with error
        /// left as the request set it.
        /// </summary>
        public static Event365 FindByMercatorId(string mercatorid, out string error, string calendarId=null)
        {
            if (string.IsNullOrWhiteSpace(mercatorid)) throw new ArgumentNullException("MercatorId is null or empty!");

            CheckParams();

            Smtp smtpOffice365GraphClient = new Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams };

            var tkn = smtpOffice365GraphClient.GetTokenOffice365Graph(out error);

            if (tkn == null)
            {
                error = "GetTokenOffice365Graph : " + error;
                return null;
            }


            if (!string.IsNullOrEmpty(calendarId)) calendarId = "calendars/" + calendarId + "/";


            // The "?$" followed by "filter=" yields the OData $filter parameter. The value has
            // trailing whitespace trimmed and single quotes doubled for the OData string literal,
            // then it is path-encoded. For example, "O'Brien " becomes O''Brien. Spaces in the
            // property id become %20.
            string endpoint = $"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/{calendarId}events?$" + 
                        string.Format("filter=singleValueExtendedProperties%2FAny(ep%3A%20ep%2Fid%20eq%20'{0}'%20and%20ep%2Fvalue%20eq%20'{1}')",
                               idPropMercatorId.Replace(" ", "%20"), System.Web.HttpUtility.UrlPathEncode(mercatorid.TrimEnd().Replace("'", "''")));

            var request = OutlookStatic.CreateRequest365(endpoint, tkn);
            request.Headers.Add("Prefer: outlook.timezone=\"UTC\"");
            var te = request.GetData<Event365Collection>(out error);
            if (error != null) return null;

            // Only the first element is adjusted, because it is the only one returned.
            if (te.value.Count > 0)
            {
                te.value[0].transactionIdFoundInEvent = te.value[0].transactionId;
                te.value[0].transactionId = null;
            }

            return te.value.FirstOrDefault();

        }

        /// <summary>
        /// Async form of FindByMercatorId. On success it returns (event, null), where the event is
        /// null when nothing matches. On failure it returns (null, message).
        /// </summary>
        public static async Task<(Event365, string)> FindByMercatorIdAsync(string mercatorid, string calendarId = null)
        {
            if (string.IsNullOrWhiteSpace(mercatorid)) throw new ArgumentNullException("MercatorId is null or empty!");

            CheckParams();

            Smtp smtpOffice365GraphClient = new Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams};

            var (tkn, erreur) = await smtpOffice365GraphClient.GetTokenOffice365GraphAsync();

            if (tkn == null)
            {
                return (null, "GetTokenOffice365Graph : " + erreur);
            }

            if (!string.IsNullOrEmpty(calendarId)) calendarId = "calendars/" + calendarId + "/";


            string endpoint = $"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/{calendarId}events?$" +
                        string.Format("filter=singleValueExtendedProperties%2FAny(ep%3A%20ep%2Fid%20eq%20'{0}'%20and%20ep%2Fvalue%20eq%20'{1}')",
                               idPropMercatorId.Replace(" ", "%20"), System.Web.HttpUtility.UrlPathEncode(mercatorid.TrimEnd().Replace("'", "''")));



            var request = OutlookStatic.CreateRequest365(endpoint, tkn);
            request.Headers.Add("Prefer: outlook.timezone=\"UTC\"");
            var (te, erreur2) = await request.GetDataAsync<Event365Collection>();
            if (erreur2 != null) return (null, erreur2);

            // Moves the stored transactionId aside on the returned event, as in the synchronous
            // lookup.
            if (te.value.Count > 0)
            {
                te.value[0].transactionIdFoundInEvent = te.value[0].transactionId;
                te.value[0].transactionId = null;
            }


            return (te.value.FirstOrDefault(), null);
        }

        /// <summary>
        /// Reads the user-level events endpoint with no calendarId, and returns the collection as
        /// parsed from that single response. A token or request failure returns null with error
        /// set.
        /// </summary>
        public static Event365Collection ListEvents(out string error)
        {
            CheckParams();

            Smtp smtpOffice365GraphClient = new Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams };

            var tkn = smtpOffice365GraphClient.GetTokenOffice365Graph(out error);

            if (tkn == null)
            {
                error = "GetTokenOffice365Graph : " + error;
                return null;
            }

            // Unlike Save and the lookups, this path has no calendars/{id} segment.
            string endpoint = "https://graph.microsoft.com/v1.0/users/" + OutlookStatic.Office365GraphParams.UserId + "/events";

            var request = OutlookStatic.CreateRequest365(endpoint, tkn);
            request.Headers.Add("Prefer: outlook.timezone=\"UTC\"");
            var te = request.GetData<Event365Collection>(out error);
            if (error != null) return null;


            return te;
        }

        /// <summary>
        /// Async form of ListEvents, returning (collection, null) on success or (null, message) on
        /// failure.
        /// </summary>
        public static async Task<(Event365Collection, string ) > ListEventsAsync()
        {
            CheckParams();

            Smtp smtpOffice365GraphClient = new Smtp() { SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams };

            var (tkn, erreur) = await smtpOffice365GraphClient.GetTokenOffice365GraphAsync();

            if (tkn == null)
            {
                return (null, "GetTokenOffice365Graph : " + erreur);
            }

            string endpoint = "https://graph.microsoft.com/v1.0/users/" + OutlookStatic.Office365GraphParams.UserId + "/events";

            var request = OutlookStatic.CreateRequest365(endpoint, tkn);
            request.Headers.Add("Prefer: outlook.timezone=\"UTC\"");
            var (te, erreur2) = await request.GetDataAsync<Event365Collection>();
            if (erreur2 != null) return (null, erreur2);


            return (te,null);
        }

        /// <summary>
        /// Only displayName is carried, so the body's location object holds just that field.
        /// </summary>
        public class Location
        {
            #region props

            public string displayName { get; set; }

            #endregion

        }
        /// <summary>
        /// The type is written as its name through StringEnumConverter, e.g. "optional". It
        /// defaults to required when not set.
        /// </summary>
        public class Attendee
        {
            public enum AttendeeTypeEnum { required, optional, resource }

            #region props

            public Smtp.MessageRoot.EmailAddress emailAddress { get; set; }

            [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
            public AttendeeTypeEnum type { get; set; } = AttendeeTypeEnum.required;

            #endregion

        }

    }





}
