using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using System.Data;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ValreZo;
using MercatorController;
using MercatorApi;

namespace CalvoRia
{
    public class NotificationClient
    {
        //md
        /// <summary>Send a notification to specific users mobile devices as defined in <paramref name="bundleId"/> 
        /// or to all users if no <c>idUsers</c> are specified.
        /// <br/>This is the synchronous version of this method.
        /// Paramater <c>dicoParams</c> can contains specific data to send to the mobile apps (not visible by the user).
        /// <br/>⚠️ This dictionnary <b>must be defined</b> and contain at least one entry with key <c>title</c> with a value for the title of the notification, unless <c>bundleId</c> is not Guid.empty.
        /// Paramater <c>dicoParams</c> is always completed <u>by the method</u> with <c>XyzNotificationId</c> (unique id) and <c>XyzClientConfig</c> (current client config) to allow to count the number of clicked notifications.
        /// The number of clicks is not returned back by <see cref="Send"/> but it can be retreived in the database table <c>PENGUIN_CLIENTNOTIFCLICK</c> 
        /// with interesting extra info (id_user, id_notification, id_player, os, config...). This table is available in all Torlevik databases for all Torlevik clients.<br/>
        /// Parameter <c>resultMode</c> can be used to control
        /// text messages that can be shown to user if there is an error or when notification are successfully sent (See<see cref="ResultMode"/>. 
        /// If <c>onlytheseidUsers</c> contains one single element with valid IP adress, the notification is sent directly to the mobile app via socket.
        /// <br/>Note: "iOS Push Notifications" in the Penguin Runtime Settings must be checked, 
        /// a user must have accepted the push notifications and the PENGUIN_PLAYERS record with his iOS token must exist to send him a notification.
        /// Torlevik Standard versions ≥4.49.9 have the database table PENGUIN_PLAYERS.
        /// Note: to be able to use the socket, the desktop app must use the ControlPanelClient functions (See HelloWorld example).
        /// </summary>
        /// <param name="message">Notification text (visible by the user).</param>
        /// <param name="bundleId">Notification bundle Id, see table PENGUIN_BUNDLES.</param>
        /// <param name="dicoParams">Specific data to send to mobile apps.</param>
        /// <param name="onlyTheseIdUsers">Optional id user(s), If the array has 0 elements (or isn't specified) the notification is sent to all users, otherwise only the users in <c>onlytheseidUsers</c> are possible targets of the sending.</param>
        /// <param name="resultMode">Optional result/no result, see <see cref="ResultMode"/></param>
        /// <returns>Number of users recipients of the notification, ⚠️ 0 also means an error occured. Check return <c>SetLastError</c>/<c>CallWebServiceLastError</c>.</returns>
        public static int Send(string message, string bundleId, Dictionary<string, object> dicoParams, string[] onlyTheseIdUsers = null, ResultMode resultMode = ResultMode.Stop)
        {
            return send(message, new Guid(bundleId), dicoParams, onlyTheseIdUsers, resultMode, null);
        } //md-
        //md
        /// <summary>Send a notification to specific users mobile devices as defined in <paramref name="bundleId"/> 
        /// or to all users if no <c>idUsers</c> are specified.
        /// <br/>This is the synchronous version of this method.
        /// Paramater <c>dicoParams</c> can contains specific data to send to the mobile apps (not visible by the user).
        /// <br/>⚠️ This dictionnary <b>must be defined</b> and contain at least one entry with key <c>title</c> with a value for the title of the notification, unless <c>bundleId</c> is not Guid.empty.
        /// Paramater <c>dicoParams</c> is always completed <u>by the method</u> with <c>XyzNotificationId</c> (unique id) and <c>XyzClientConfig</c> (current client config) to allow to count the number of clicked notifications.
        /// The number of clicks is not returned back by <see cref="Send"/> but it can be retreived in the database table <c>PENGUIN_CLIENTNOTIFCLICK</c> 
        /// with interesting extra info (id_user, id_notification, id_player, os, config...). This table is available in all Torlevik databases for all Torlevik clients.<br/>
        /// Parameter <c>resultMode</c> can be used to control
        /// text messages that can be shown to user if there is an error or when notification are successfully sent (See<see cref="ResultMode"/>. 
        /// If <c>onlytheseidUsers</c> contains one single element with valid IP adress, the notification is sent directly to the mobile app via socket.
        /// <br/>Note: "iOS Push Notifications" in the Penguin Runtime Settings must be checked, 
        /// a user must have accepted the push notifications and the PENGUIN_PLAYERS record with his iOS token must exist to send him a notification.
        /// Torlevik Standard versions ≥4.49.9 have the database table PENGUIN_PLAYERS.
        /// Note: to be able to use the socket, the desktop app must use the ControlPanelClient functions (See HelloWorld example).
        /// </summary>
        /// <param name="message">Notification text (visible by the user).</param>
        /// <param name="bundleId">Notification bundle Id, see table PENGUIN_BUNDLES.</param>
        /// <param name="dicoParams">Specific data to send to mobile apps.</param>
        /// <param name="onlyTheseIdUsers">Optional id user(s), If the array has 0 elements (or isn't specified) the notification is sent to all users, otherwise only the users in <c>onlytheseidUsers</c> are possible targets of the sending.</param>
        /// <param name="resultMode">Optional result/no result, see <see cref="ResultMode"/></param>
        /// <returns>Number of users recipients of the notification, ⚠️ 0 also means an error occured. Check return <c>SetLastError</c>/<c>CallWebServiceLastError</c>.</returns>
        public static int Send(string message, Guid bundleId, Dictionary<string, object> dicoParams, string[] onlyTheseIdUsers = null, ResultMode resultMode = ResultMode.Stop)
        {
            return send(message, bundleId, dicoParams, onlyTheseIdUsers, resultMode, null);
        } //md-
        //md
        /// <summary>Send a notification to specific users mobile devices as defined in <paramref name="bundleId"/> 
        /// or to all users if no <c>idUsers</c> are specified.
        /// <br/>This is the synchronous version of this method.
        /// Paramater <c>dicoParams</c> can contains specific data to send to the mobile apps (not visible by the user).
        /// <br/>⚠️ This dictionnary <b>must be defined</b> and contain at least one entry with key <c>title</c> with a value for the title of the notification, unless <c>bundleId</c> is not Guid.empty.
        /// Paramater <c>dicoParams</c> is always completed <u>by the method</u> with <c>XyzNotificationId</c> (unique id) and <c>XyzClientConfig</c> (current client config) to allow to count the number of clicked notifications.
        /// The number of clicks is not returned back by <see cref="Send"/> but it can be retreived in the database table <c>PENGUIN_CLICKS</c> 
        /// with interesting extra info (id_user, id_notification, id_player, os, config...). This table is available in all Torlevik databases for all Torlevik clients.<br/>
        /// Parameter <c>resultMode</c> can be used to control
        /// text messages that can be shown to user if there is an error or when notification are successfully sent (See<see cref="ResultMode"/>. 
        /// Parameter <c>complWhereOnUsersOrPlayers</c> can be used to further filter the target mobile devices, example: "and penguin_players.item02='Bob'"
        /// If <c>onlytheseidUsers</c> contains one single element with valid IP adress, the notification is sent directly to the mobile app via socket.
        /// <br/>Note: "iOS Push Notifications" in the Penguin Runtime Settings must be checked, 
        /// a user must have accepted the push notifications and the PENGUIN_PLAYERS record with his iOS token must exist to send him a notification.
        /// Torlevik Standard versions ≥4.49.9 have the database table PENGUIN_PLAYERS.
        /// Note: to be able to use the socket, the desktop app must use the ControlPanelClient functions (See HelloWorld example).
        /// </summary>
        /// <param name="message">Notification text (visible by the user).</param>
        /// <param name="bundleId">Notification bundle Id, see table PENGUIN_BUNDLES.</param>
        /// <param name="dicoParams">Specific data to send to mobile apps.</param>
        /// <param name="onlyTheseIdUsers">Optional id user(s), If the array has 0 elements (or isn't specified) the notification is sent to all users, otherwise only the users in <c>onlytheseidUsers</c> are possible targets of the sending.</param>
        /// <param name="resultMode">Optional result/no result, see <see cref="ResultMode"/></param>
        /// <param name="complWhereOnUsersOrPlayers">Optional where condition to further filter the target mobile devices, example: "and penguin_players.item02='Bob'"</param>
        /// <returns>Number of users recipients of the notification, ⚠️ 0 also means an error occured. Check return <c>SetLastError</c>/<c>CallWebServiceLastError</c>.</returns>
        public static int Send(string message, string bundleId, Dictionary<string, object> dicoParams, string[] onlyTheseIdUsers = null, ResultMode resultMode = ResultMode.Stop, string complWhereOnUsersOrPlayers = null)
        {
            return send(message, new Guid(bundleId), dicoParams, onlyTheseIdUsers, resultMode, complWhereOnUsersOrPlayers);
        } //md-
        //md
        /// <summary>Send a notification to specific users mobile devices as defined in <paramref name="bundleId"/> 
        /// or to all users if no <c>idUsers</c> are specified.
        /// <br/>This is the synchronous version of this method.
        /// Paramater <c>dicoParams</c> can contains specific data to send to the mobile apps (not visible by the user).
        /// <br/>⚠️ This dictionnary <b>must be defined</b> and contain at least one entry with key <c>title</c> with a value for the title of the notification, unless <c>bundleId</c> is not Guid.empty.
        /// Paramater <c>dicoParams</c> is always completed <u>by the method</u> with <c>XyzNotificationId</c> (unique id) and <c>XyzClientConfig</c> (current client config) to allow to count the number of clicked notifications.
        /// The number of clicks is not returned back by <see cref="Send"/> but it can be retreived in the database table <c>PENGUIN_CLIENTNOTIFCLICK</c> 
        /// with interesting extra info (id_user, id_notification, id_player, os, config...). This table is available in all Torlevik databases for all Torlevik clients.<br/>
        /// Parameter <c>resultMode</c> can be used to control
        /// text messages that can be shown to user if there is an error or when notification are successfully sent (See<see cref="ResultMode"/>. 
        /// Parameter <c>complWhereOnUsersOrPlayers</c> can be used to further filter the target mobile devices, example: "and penguin_players.item02='Bob'"
        /// If <c>onlytheseidUsers</c> contains one single element with valid IP adress, the notification is sent directly to the mobile app via socket.
        /// <br/>Note: "iOS Push Notifications" in the Penguin Runtime Settings must be checked, 
        /// a user must have accepted the push notifications and the PENGUIN_PLAYERS record with his iOS token must exist to send him a notification.
        /// Torlevik Standard versions ≥4.49.9 have the database table PENGUIN_PLAYERS.
        /// Note: to be able to use the socket, the desktop app must use the ControlPanelClient functions (See HelloWorld example).
        /// </summary>
        /// <param name="message">Notification text (visible by the user).</param>
        /// <param name="bundleId">Notification bundle Id, see table PENGUIN_BUNDLES.</param>
        /// <param name="dicoParams">Specific data to send to mobile apps.</param>
        /// <param name="onlyTheseIdUsers">Optional id user(s), If the array has 0 elements (or isn't specified) the notification is sent to all users, otherwise only the users in <c>onlytheseidUsers</c> are possible targets of the sending.</param>
        /// <param name="resultMode">Optional result/no result, see <see cref="ResultMode"/></param>
        /// <param name="complWhereOnUsersOrPlayers">Optional where condition to further filter the target mobile devices, example: "and penguin_players.item02='Bob'"</param>
        /// <returns>Number of users recipients of the notification, ⚠️ 0 also means an error occured. Check return <c>SetLastError</c>/<c>CallWebServiceLastError</c>.</returns>
        public static int Send(string message, Guid bundleId, Dictionary<string, object> dicoParams, string[] onlyTheseIdUsers = null, ResultMode resultMode = ResultMode.Stop, string complWhereOnUsersOrPlayers = null)
        {
            return send(message, bundleId, dicoParams, onlyTheseIdUsers, resultMode, complWhereOnUsersOrPlayers);
        } //md-

        private static int send(string message, Guid bundleId, Dictionary<string, object> dicoParams, string[] onlyTheseIdUsers = null, ResultMode resultMode = ResultMode.Stop, string complWhereOnUsersOrPlayers = null)
        {
            if (onlyTheseIdUsers != null && onlyTheseIdUsers.Length == 1 && System.Net.IPAddress.TryParse(onlyTheseIdUsers[0], out var ip))
                return SendViaSocket(message, bundleId, dicoParams, ip, resultMode);
            PrepareRet prepRet = prepare(message, bundleId, dicoParams, onlyTheseIdUsers, resultMode, complWhereOnUsersOrPlayers);
            if (prepRet == null)
                return 0;
            int tot_n = 0;

            //Google Firebase
            if (prepRet.distinctConfigProviders.Where(p => p.provider == "GoogleFirebase").Any())
            {
                string oauth2Token = null;
                //Oauth2Token: 50 minutes cache. The Google OAuth2 access token has a 60 minutes life.
                if (lastOauth2Token != null && DateTime.Now.Subtract(lastOauth2TokenMoment) < (new System.TimeSpan(0, 50, 0)))
                {
                    oauth2Token = lastOauth2Token;
                }
                else
                {
                    Guid guid = Guid.NewGuid();
                    var oauth2TokenRequest = new QuaraRio.FirebaseNotificationClient.Oauth2TokenRequest()
                    {
                        Guid = guid,
                        Hash = Api.Xsha256("TOKEN_SALT_PREFIX" + guid.ToString() + "TOKEN_SALT_SUFFIX"),
                        Oauth2TokenType = QuaraRio.FirebaseNotificationClient.Oauth2TokenEnum.GooglePenguin
                    };
                    var oauth2TokenResponse = xFunctions.xCallWebServiceSync<QuaraRio.FirebaseNotificationClient.Oauth2TokenResponse>("https://restapi.vendor.example/api/Oauth2Token", oauth2TokenRequest);
                    if (oauth2TokenResponse == null)
                    {
                        string err = xFunctions.xCallWebServiceLastError;
                        return tot_n;
                    }
                    oauth2Token = lastOauth2Token = oauth2TokenResponse.Token;
                    lastOauth2TokenMoment = DateTime.Now;
                }
                var ini = new QuaraRio.FirebaseNotificationClient.Ini()
                {
                    FireBaseProject = "YOUR_FIREBASE_PROJECT",
                    Oauth2Token = oauth2Token,
                    SenderId = "YOUR_FIREBASE_SENDER_ID",
                    Timeout = 10,
                    TokensTable = "PENGUIN_PLAYERS",
                    TokenIdColumn = "id",
                };

                foreach (var distinctConfigProvider in prepRet.distinctConfigProviders.Where(p => p.provider == "GoogleFirebase"))
                {
                    dicoParams.AddOrUpdate("XyzClientConfig", distinctConfigProvider.config);
                    dicoParams.AddOrUpdate("XyzNotificationId", Api.Ident());

                    QuaraRio.FirebaseNotificationClient.RequestPayload payLoad = new QuaraRio.FirebaseNotificationClient.RequestPayload()
                    {
                        Message = new QuaraRio.FirebaseNotificationClient.Message()
                        {
                            Notification = new QuaraRio.FirebaseNotificationClient.Notification()
                            {
                                Title = prepRet.ds.Tables[2].Rows[0]["titre"].ToString(),
                                Body = message,
                            },
                            Data = new Dictionary<string, string>(),
                        },
                    };

                    foreach (KeyValuePair<string, object> kvp in dicoParams)
                        payLoad.Message.Data.Add(kvp.Key, kvp.Value.ToString());
                    var deviceIds = prepRet.ds.Tables[0].Rows.Cast<DataRow>().Where(dr => dr["config"].ToString() == distinctConfigProvider.config && dr["provider"].ToString() == distinctConfigProvider.provider)
                        .Select(dr => new QuaraRio.FirebaseNotificationClient.DeviceDescriptor { DeviceId = Guid.Empty, Token = dr["player_id"].ToString() }).ToList();
                    var sendResult = QuaraRio.FirebaseNotificationClient.Send(deviceIds, ini, payLoad);
                    if (sendResult.Exception != null)
                    {
                        stop(sendResult.Exception.ToString(), resultMode);
                        return tot_n;
                    }
                    if (sendResult.Results != null)
                        tot_n += sendResult.Results.Where(tuple => tuple.Item2 == null).Count();
                }
            }

            //Apple iOS
            if (prepRet.distinctConfigProviders.Where(p => p.provider.StartsWith("Apple")).Any())
            {
                foreach (var provider in new string[] { "AppleDev", "AppleProd" })
                    foreach (var distinctConfigProvider in prepRet.distinctConfigProviders.Where(p => p.provider == provider))
                    {
                        dicoParams.AddOrUpdate("XyzClientConfig", distinctConfigProvider.config);
                        dicoParams.AddOrUpdate("XyzNotificationId", Api.Ident());
                        WelmeVik.Notification notification = new WelmeVik.Notification()
                        {
                            Title = prepRet.ds.Tables[2].Rows[0]["titre"].ToString(),
                            Body = message,
                            Data = new Dictionary<string, string>()
                        };
                        foreach (KeyValuePair<string, object> kvp in dicoParams)
                            notification.Data.Add(kvp.Key, kvp.Value.ToString());
                        var apnsResponse = WelmeVik.ApnsNotificationClient.Send(
                            prepRet.ds.Tables[0].Rows.Cast<DataRow>().Where(dr => dr["config"].ToString() == distinctConfigProvider.config && dr["provider"].ToString() == distinctConfigProvider.provider).Select(dr => dr["player_id"].ToString()).ToArray(),
                            new WelmeVik.Ini()
                            {
                                BundleId = "YOUR_APNS_BUNDLE_ID",
                                Provider = provider,
                                Timeout = 10,
                                TokensTable = "PENGUIN_PLAYERS",
                                TokenIdColumn = "id",
                            },
                            notification);
                        if (!string.IsNullOrEmpty(apnsResponse.Error))
                        {
                            stop(apnsResponse.Error, resultMode);
                            return tot_n;
                        }
                        tot_n += apnsResponse.Results.Where(tuple => tuple.Item2 == null).Count();
                    }
            }

            if (resultMode != ResultMode.none && !Api.IsWeb)
                showTotN(tot_n, resultMode);

            return tot_n;
        }

        internal class PrepareRet
        {
            internal List<Distinct> distinctConfigProviders;
            internal DataSet ds;
        }

        internal static NotifyDelegateVoid1String notifyDelegateVoid1String;

        private static PrepareRet prepare(string message, Guid bundleId, Dictionary<string, object> dicoParams, string[] onlyTheseIdUsers, ResultMode resultMode, string complWhereOnUsersOrPlayers)
        {
            General.TestDll(0);
            if (string.IsNullOrWhiteSpace(message))
            {
                stop("Message should not be empty!", resultMode);
                return null;
            }
            if (dicoParams == null || dicoParams.Count == 0)
            {
                stop("Parameter dicoParams must be defined and contain at least 1 entry!", resultMode);
                return null;
            }
            if (bundleId == Guid.Empty && !dicoParams.ContainsKey("title"))
            {
                stop("Parameter dicoParams must contains an entry with key \"title\"!", resultMode);
                return null;
            }
            if (bundleId == Guid.Empty && !dicoParams.ContainsKey("action"))
            {
                stop("Parameter dicoParams must contains an entry with key \"action\"!", resultMode);
                return null;
            }

            List<MercatorSqlParam> sqlParams = new List<MercatorSqlParam>
            {
                new MercatorSqlParam("@guidempty", Guid.Empty),
                new MercatorSqlParam("@bundleId", bundleId),
                new MercatorSqlParam("@sbundleId", bundleId.ToString(), SqlDbType.Char)
            };
            if (bundleId == Guid.Empty)
                sqlParams.Add(new MercatorSqlParam("@title", dicoParams["title"].ToString()));

            string select =
                @"if (@bundleId<>@guidempty) and not exists(select * from PENGUIN_BUNDLES (NOLOCK) where (id=@bundleId) and (type='NOTIF')) 
    RAISERROR ('Notification bundle not found!',16,1) 

select rtrim(penguin_players.id) as player_id,upper(rtrim(penguin_players.config)) as config,rtrim(penguin_players.provider) as provider from USERS (NOLOCK) inner join PENGUIN_PLAYERS (NOLOCK) on (users.id=penguin_players.id_user) 
    where (users.penguin_bundles like '%'+@sbundleId+'|%') %COMPL_WHERE% 

declare @nom_util varchar(100) , @nom_site varchar(100) 
select @nom_util=rtrim(isnull(valeur,'??????????')) from OPTIONS where type='NOM_UTIL' 
select @nom_site=rtrim(isnull(valeur,'??????????')) from OPTIONS where type='NOM_SITE' 
select @nom_util+' ('+@nom_site+')' as licence 

" + (bundleId != Guid.Empty ? "select rtrim(titre) as titre from PENGUIN_BUNDLES (NOLOCK) where id=@bundleId" : "select @title as titre");

            if (!string.IsNullOrEmpty(complWhereOnUsersOrPlayers))
            {
                if (!complWhereOnUsersOrPlayers.StartsWith("and", StringComparison.InvariantCultureIgnoreCase))
                    complWhereOnUsersOrPlayers = "and (" + complWhereOnUsersOrPlayers + ")";
                select = select.Replace("%COMPL_WHERE%", "%COMPL_WHERE% " + complWhereOnUsersOrPlayers);
            }

            if (onlyTheseIdUsers != null && onlyTheseIdUsers.Length > 0)
            {
                StringBuilder stringBuilder = new StringBuilder();
                int idIndex = 0;
                foreach (string oneIdUser in onlyTheseIdUsers)
                {
                    if (stringBuilder.Length > 0)
                        stringBuilder.Append(" or ");
                    string paramName = "@idUser" + idIndex.ToString();
                    idIndex++;
                    sqlParams.Add(new MercatorSqlParam(paramName, oneIdUser));
                    if (oneIdUser.Length == 36 || oneIdUser.Length == 163)
                        stringBuilder.AppendFormat("(penguin_players.id={0})", paramName);
                    else
                        stringBuilder.AppendFormat("(users.id={0})", paramName);
                }
                select = select.Replace(" %COMPL_WHERE%", " and (" + stringBuilder.ToString() + ")");
                if (bundleId == Guid.Empty)
                    select = select.Replace("(users.penguin_bundles like '%'+@sbundleId+'|%') and ", "");
            }
            else
            {
                select = select.Replace(" %COMPL_WHERE%", "");
                if (bundleId == Guid.Empty)
                    select = select.Replace("where (users.penguin_bundles like '%'+@sbundleId+'|%')", "");
            }

            DataSet ds = Api.Zselect(Globals.RepData, select, sqlParams.ToArray());
            if (ds == null)
                return null;
            if (ds.Tables[0].Rows.Count == 0)
            {
                stop(Api.Iif_langue(Globals.Langue, "No recipient!", "Geen ontvanger!", "Aucun destinataire !"), resultMode);
                return null;
            }
            if (ds.Tables[1].Rows[0]["licence"].ToString().Contains("??????????"))
            {
                stop("Voucher info is missing!", resultMode);
                return null;
            }

            dicoParams.AddOrUpdate("XyzBundleId", bundleId.ToString());
            dicoParams.AddOrUpdate("XyzClientConfig", "");

            DataView dataView = new DataView(ds.Tables[0], "", "", DataViewRowState.CurrentRows);
            DataTable table = dataView.ToTable(true, "config", "provider");
            var distinctConfigProviders = table.RowsEnumerable().Select(dr => new Distinct { config = dr["config"].ToString().TrimEnd(), provider = dr["provider"].ToString().TrimEnd() }).ToList();

            return new PrepareRet() { distinctConfigProviders = distinctConfigProviders, ds = ds };
        }

        public class Distinct
        {
            internal string config { get; set; }
            internal string provider { get; set; }
        }

        public class Notification //onesignal
        {
            public string app_id { get; set; }
            public string title { get; set; }
            public Dictionary<string, string> subtitle { get; set; }
            public Dictionary<string, string> contents { get; set; }
            public List<string> include_player_ids { get; set; } //devices expected from api response
            public Dictionary<string, object> data { get; set; }
        }

        public class Response //onesignal
        {
            public string id { get; set; } //notification id
            public int recipients { get; set; }
        }

        //md
        /// <summary>Send a notification to specific users mobile devices as defined in <paramref name="bundleId"/> 
        /// or to all users if no <c>idUsers</c> are specified.
        /// <br/>This is the asynchronous version of this method.
        /// Paramater <c>dicoParams</c> can contains specific data to send to the mobile apps (not visible by the user).
        /// <br/>⚠️ This dictionnary <b>must be defined</b> and contain at least one entry with key <c>title</c> with a value for the title of the notification, unless <c>bundleId</c> is not Guid.empty.
        /// Paramater <c>dicoParams</c> is always completed <u>by the method</u> with <c>XyzNotificationId</c> (unique id) and <c>XyzClientConfig</c> (current client config) to allow to count the number of clicked notifications.
        /// The number of clicks is not returned back by <see cref="Send"/> but it can be retreived in the database table <c>PENGUIN_CLIENTNOTIFCLICK</c> 
        /// with interesting extra info (id_user, id_notification, id_player, os, config...). This table is available in all Torlevik databases for all Torlevik clients.<br/>
        /// Parameter <c>resultMode</c> can be used to control
        /// text messages that can be shown to user if there is an error or when notification are successfully sent (See<see cref="ResultMode"/>. 
        /// If <c>onlytheseidUsers</c> contains one single element with valid IP adress, the notification is sent directly to the mobile app via socket.
        /// <br/>Note: "iOS Push Notifications" in the Penguin Runtime Settings must be checked, 
        /// a user must have accepted the push notifications and the PENGUIN_PLAYERS record with his iOS token must exist to send him a notification.
        /// Torlevik Standard versions ≥4.49.9 have the database table PENGUIN_PLAYERS.
        /// Note: to be able to use the socket, the desktop app must use the ControlPanelClient functions (See HelloWorld example).
        /// </summary>
        /// <param name="message">Notification text (visible by the user).</param>
        /// <param name="bundleId">Notification bundle Id, see table PENGUIN_BUNDLES.</param>
        /// <param name="dicoParams">Specific data to send to mobile apps.</param>
        /// <param name="onlyTheseIdUsers">Optional id user(s), If the array has 0 elements (or isn't specified) the notification is sent to all users, otherwise only the users in <c>onlytheseidUsers</c> are possible targets of the sending.</param>
        /// <param name="resultMode">Optional result/no result, see <see cref="ResultMode"/></param>
        /// <returns>Number of users recipients of the notification, ⚠️ 0 also means an error occured. Check return <c>SetLastError</c>/<c>CallWebServiceLastError</c>.</returns>
        public static async Task<int> SendAsync(string message, string bundleId, Dictionary<string, object> dicoParams, string[] onlyTheseIdUsers = null, ResultMode resultMode = ResultMode.Notify)
        {
            return await sendAsync(message, new Guid(bundleId), dicoParams, onlyTheseIdUsers, resultMode, null);
        } //md-
        //md
        /// <summary>Send a notification to specific users mobile devices as defined in <paramref name="bundleId"/> 
        /// or to all users if no <c>idUsers</c> are specified.
        /// <br/>This is the asynchronous version of this method.
        /// Paramater <c>dicoParams</c> can contains specific data to send to the mobile apps (not visible by the user).
        /// <br/>⚠️ This dictionnary <b>must be defined</b> and contain at least one entry with key <c>title</c> with a value for the title of the notification, unless <c>bundleId</c> is not Guid.empty.
        /// Paramater <c>dicoParams</c> is always completed <u>by the method</u> with <c>XyzNotificationId</c> (unique id) and <c>XyzClientConfig</c> (current client config) to allow to count the number of clicked notifications.
        /// The number of clicks is not returned back by <see cref="Send"/> but it can be retreived in the database table <c>PENGUIN_CLIENTNOTIFCLICK</c> 
        /// with interesting extra info (id_user, id_notification, id_player, os, config...). This table is available in all Torlevik databases for all Torlevik clients.<br/>
        /// Parameter <c>resultMode</c> can be used to control
        /// text messages that can be shown to user if there is an error or when notification are successfully sent (See<see cref="ResultMode"/>. 
        /// If <c>onlytheseidUsers</c> contains one single element with valid IP adress, the notification is sent directly to the mobile app via socket.
        /// <br/>Note: "iOS Push Notifications" in the Penguin Runtime Settings must be checked, 
        /// a user must have accepted the push notifications and the PENGUIN_PLAYERS record with his iOS token must exist to send him a notification.
        /// Torlevik Standard versions ≥4.49.9 have the database table PENGUIN_PLAYERS.
        /// Note: to be able to use the socket, the desktop app must use the ControlPanelClient functions (See HelloWorld example).
        /// </summary>
        /// <param name="message">Notification text (visible by the user).</param>
        /// <param name="bundleId">Notification bundle Id, see table PENGUIN_BUNDLES.</param>
        /// <param name="dicoParams">Specific data to send to mobile apps.</param>
        /// <param name="onlyTheseIdUsers">Optional id user(s), If the array has 0 elements (or isn't specified) the notification is sent to all users, otherwise only the users in <c>onlytheseidUsers</c> are possible targets of the sending.</param>
        /// <param name="resultMode">Optional result/no result, see <see cref="ResultMode"/></param>
        /// <returns>Number of users recipients of the notification, ⚠️ 0 also means an error occured. Check return <c>SetLastError</c>/<c>CallWebServiceLastError</c>.</returns>
        public static async Task<int> SendAsync(string message, Guid bundleId, Dictionary<string, object> dicoParams, string[] onlyTheseIdUsers = null, ResultMode resultMode = ResultMode.Notify)
        {
            return await sendAsync(message, bundleId, dicoParams, onlyTheseIdUsers, resultMode, null);
        } //md-
        //md
        /// <summary>Send a notification to specific users mobile devices as defined in <paramref name="bundleId"/> 
        /// or to all users if no <c>idUsers</c> are specified.
        /// <br/>This is the asynchronous version of this method.
        /// Paramater <c>dicoParams</c> can contains specific data to send to the mobile apps (not visible by the user).
        /// <br/>⚠️ This dictionnary <b>must be defined</b> and contain at least one entry with key <c>title</c> with a value for the title of the notification, unless <c>bundleId</c> is not Guid.empty.
        /// Paramater <c>dicoParams</c> is always completed <u>by the method</u> with <c>XyzNotificationId</c> (unique id) and <c>XyzClientConfig</c> (current client config) to allow to count the number of clicked notifications.
        /// The number of clicks is not returned back by <see cref="Send"/> but it can be retreived in the database table <c>PENGUIN_CLIENTNOTIFCLICK</c> 
        /// with interesting extra info (id_user, id_notification, id_player, os, config...). This table is available in all Torlevik databases for all Torlevik clients.<br/>
        /// Parameter <c>resultMode</c> can be used to control
        /// text messages that can be shown to user if there is an error or when notification are successfully sent (See<see cref="ResultMode"/>. 
        /// Parameter <c>complWhereOnUsersOrPlayers</c> can be used to further filter the target mobile devices, example: "and penguin_players.item02='Bob'"
        /// If <c>onlytheseidUsers</c> contains one single element with valid IP adress, the notification is sent directly to the mobile app via socket.
        /// <br/>Note: "iOS Push Notifications" in the Penguin Runtime Settings must be checked, 
        /// a user must have accepted the push notifications and the PENGUIN_PLAYERS record with his iOS token must exist to send him a notification.
        /// Torlevik Standard versions ≥4.49.9 have the database table PENGUIN_PLAYERS.
        /// Note: to be able to use the socket, the desktop app must use the ControlPanelClient functions (See HelloWorld example).
        /// </summary>
        /// <param name="message">Notification text (visible by the user).</param>
        /// <param name="bundleId">Notification bundle Id, see table PENGUIN_BUNDLES.</param>
        /// <param name="dicoParams">Specific data to send to mobile apps.</param>
        /// <param name="onlyTheseIdUsers">Optional id user(s), If the array has 0 elements (or isn't specified) the notification is sent to all users, otherwise only the users in <c>onlytheseidUsers</c> are possible targets of the sending.</param>
        /// <param name="resultMode">Optional result/no result, see <see cref="ResultMode"/></param>
        /// <param name="complWhereOnUsersOrPlayers">Optional where condition to further filter the target mobile devices, example: "and penguin_players.item02='Bob'"</param>
        /// <returns>Number of users recipients of the notification, ⚠️ 0 also means an error occured. Check return <c>SetLastError</c>/<c>CallWebServiceLastError</c>.</returns>
        public static async Task<int> SendAsync(string message, string bundleId, Dictionary<string, object> dicoParams, string[] onlyTheseIdUsers = null, ResultMode resultMode = ResultMode.Notify, string complWhereOnUsersOrPlayers = null)
        {
            return await sendAsync(message, new Guid(bundleId), dicoParams, onlyTheseIdUsers, resultMode, complWhereOnUsersOrPlayers);
        } //md-
        //md
        /// <summary>Send a notification to specific users mobile devices as defined in <paramref name="bundleId"/> 
        /// or to all users if no <c>idUsers</c> are specified.
        /// <br/>This is the asynchronous version of this method.
        /// Paramater <c>dicoParams</c> can contains specific data to send to the mobile apps (not visible by the user).
        /// <br/>⚠️ This dictionnary <b>must be defined</b> and contain at least one entry with key <c>title</c> with a value for the title of the notification, unless <c>bundleId</c> is not Guid.empty.
        /// Paramater <c>dicoParams</c> is always completed <u>by the method</u> with <c>XyzNotificationId</c> (unique id) and <c>XyzClientConfig</c> (current client config) to allow to count the number of clicked notifications.
        /// The number of clicks is not returned back by <see cref="Send"/> but it can be retreived in the database table <c>PENGUIN_CLIENTNOTIFCLICK</c> 
        /// with interesting extra info (id_user, id_notification, id_player, os, config...). This table is available in all Torlevik databases for all Torlevik clients.<br/>
        /// Parameter <c>resultMode</c> can be used to control
        /// text messages that can be shown to user if there is an error or when notification are successfully sent (See<see cref="ResultMode"/>. 
        /// Parameter <c>complWhereOnUsersOrPlayers</c> can be used to further filter the target mobile devices, example: "and penguin_players.item02='Bob'"
        /// If <c>onlytheseidUsers</c> contains one single element with valid IP adress, the notification is sent directly to the mobile app via socket.
        /// <br/>Note: "iOS Push Notifications" in the Penguin Runtime Settings must be checked, 
        /// a user must have accepted the push notifications and the PENGUIN_PLAYERS record with his iOS token must exist to send him a notification.
        /// Torlevik Standard versions ≥4.49.9 have the database table PENGUIN_PLAYERS.
        /// Note: to be able to use the socket, the desktop app must use the ControlPanelClient functions (See HelloWorld example).
        /// </summary>
        /// <param name="message">Notification text (visible by the user).</param>
        /// <param name="bundleId">Notification bundle Id, see table PENGUIN_BUNDLES.</param>
        /// <param name="dicoParams">Specific data to send to mobile apps.</param>
        /// <param name="onlyTheseIdUsers">Optional id user(s), If the array has 0 elements (or isn't specified) the notification is sent to all users, otherwise only the users in <c>onlytheseidUsers</c> are possible targets of the sending.</param>
        /// <param name="resultMode">Optional result/no result, see <see cref="ResultMode"/></param>
        /// <param name="complWhereOnUsersOrPlayers">Optional where condition to further filter the target mobile devices, example: "and penguin_players.item02='Bob'"</param>
        /// <returns>Number of users recipients of the notification, ⚠️ 0 also means an error occured. Check return <c>SetLastError</c>/<c>CallWebServiceLastError</c>.</returns>
        public static async Task<int> SendAsync(string message, Guid bundleId, Dictionary<string, object> dicoParams, string[] onlyTheseIdUsers = null, ResultMode resultMode = ResultMode.Notify, string complWhereOnUsersOrPlayers = null)
        {
            return await sendAsync(message, bundleId, dicoParams, onlyTheseIdUsers, resultMode, complWhereOnUsersOrPlayers);
        } //md-

        private static async Task<int> sendAsync(string message, Guid bundleId, Dictionary<string, object> dicoParams, string[] onlyTheseIdUsers = null, ResultMode resultMode = ResultMode.Notify, string complWhereOnUsersOrPlayers = null)
        {
            if (onlyTheseIdUsers != null && onlyTheseIdUsers.Length == 1 && System.Net.IPAddress.TryParse(onlyTheseIdUsers[0], out var ip))
                return await SendViaSocketAsync(message, bundleId, dicoParams, ip, resultMode);
            PrepareRet prepRet = prepare(message, bundleId, dicoParams, onlyTheseIdUsers, resultMode, complWhereOnUsersOrPlayers);
            if (prepRet == null)
                return 0;
            int tot_n = 0;

            //Google Firebase
            if (prepRet.distinctConfigProviders.Where(p => p.provider == "GoogleFirebase").Any())
            {
                string oauth2Token = null;
                //Oauth2Token: 50 minutes cache. The Google OAuth2 access token has a 60 minutes life.
                if (lastOauth2Token != null && DateTime.Now.Subtract(lastOauth2TokenMoment) < (new System.TimeSpan(0, 50, 0)))
                {
                    oauth2Token = lastOauth2Token;
                }
                else
                {
                    Guid guid = Guid.NewGuid();
                    var oauth2TokenRequest = new QuaraRio.FirebaseNotificationClient.Oauth2TokenRequest()
                    {
                        Guid = guid,
                        Hash = Api.Xsha256("TOKEN_SALT_PREFIX" + guid.ToString() + "TOKEN_SALT_SUFFIX"),
                        Oauth2TokenType = QuaraRio.FirebaseNotificationClient.Oauth2TokenEnum.GooglePenguin
                    };
                    var oauth2TokenResponse = await xFunctions.xCallWebService<QuaraRio.FirebaseNotificationClient.Oauth2TokenResponse>("https://restapi.vendor.example/api/Oauth2Token", oauth2TokenRequest);
                    if (oauth2TokenResponse == null)
                    {
                        string err = xFunctions.xCallWebServiceLastError;
                        return tot_n;
                    }
                    oauth2Token = lastOauth2Token = oauth2TokenResponse.Token;
                    lastOauth2TokenMoment = DateTime.Now;
                }
                var ini = new QuaraRio.FirebaseNotificationClient.Ini()
                {
                    FireBaseProject = "YOUR_FIREBASE_PROJECT",
                    Oauth2Token = oauth2Token,
                    SenderId = "YOUR_FIREBASE_SENDER_ID",
                    Timeout = 10,
                    TokensTable = "PENGUIN_PLAYERS",
                    TokenIdColumn = "id",
                };

                foreach (var distinctConfigProvider in prepRet.distinctConfigProviders.Where(p => p.provider == "GoogleFirebase"))
                {
                    dicoParams.AddOrUpdate("XyzClientConfig", distinctConfigProvider.config);
                    dicoParams.AddOrUpdate("XyzNotificationId", Api.Ident());

                    QuaraRio.FirebaseNotificationClient.RequestPayload payLoad = new QuaraRio.FirebaseNotificationClient.RequestPayload()
                    {
                        Message = new QuaraRio.FirebaseNotificationClient.Message()
                        {
                            Notification = new QuaraRio.FirebaseNotificationClient.Notification()
                            {
                                Title = prepRet.ds.Tables[2].Rows[0]["titre"].ToString(),
                                Body = message,
                            },
                            Data = new Dictionary<string, string>(),
                        },
                    };

                    foreach (KeyValuePair<string, object> kvp in dicoParams)
                        payLoad.Message.Data.Add(kvp.Key, kvp.Value.ToString());
                    var deviceIds = prepRet.ds.Tables[0].Rows.Cast<DataRow>().Where(dr => dr["config"].ToString() == distinctConfigProvider.config && dr["provider"].ToString() == distinctConfigProvider.provider)
                        .Select(dr => new QuaraRio.FirebaseNotificationClient.DeviceDescriptor { DeviceId = Guid.Empty, Token = dr["player_id"].ToString() }).ToList();
                    var sendResult = await QuaraRio.FirebaseNotificationClient.SendAsync(deviceIds, ini, payLoad);
                    if (sendResult.Exception != null)
                    {
                        stop(sendResult.Exception.ToString(), resultMode);
                        return tot_n;
                    }
                    if (sendResult.Results != null)
                        tot_n += sendResult.Results.Where(tuple => tuple.Item2 == null).Count();
                }
            }

            //Apple iOS
            if (prepRet.distinctConfigProviders.Where(p => p.provider.StartsWith("Apple")).Any())
            {
                foreach (var provider in new string[] { "AppleDev", "AppleProd" })
                    foreach (var distinctConfigProvider in prepRet.distinctConfigProviders.Where(p => p.provider == provider))
                    {
                        dicoParams.AddOrUpdate("XyzClientConfig", distinctConfigProvider.config);
                        dicoParams.AddOrUpdate("XyzNotificationId", Api.Ident());
                        WelmeVik.Notification notification = new WelmeVik.Notification()
                        {
                            Title = prepRet.ds.Tables[2].Rows[0]["titre"].ToString(),
                            Body = message,
                            Data = new Dictionary<string, string>()
                        };
                        foreach (KeyValuePair<string, object> kvp in dicoParams)
                            notification.Data.Add(kvp.Key, kvp.Value.ToString());
                        var apnsResponse = await WelmeVik.ApnsNotificationClient.SendAsync(
                            prepRet.ds.Tables[0].Rows.Cast<DataRow>().Where(dr => dr["config"].ToString() == distinctConfigProvider.config && dr["provider"].ToString() == distinctConfigProvider.provider).Select(dr => dr["player_id"].ToString()).ToArray(),
                            new WelmeVik.Ini()
                            {
                                BundleId = "YOUR_APNS_BUNDLE_ID",
                                Provider = provider,
                                Timeout = 10,
                                TokensTable = "PENGUIN_PLAYERS",
                                TokenIdColumn = "id",
                            },
                            notification);
                        if (!string.IsNullOrEmpty(apnsResponse.Error))
                        {
                            stop(apnsResponse.Error, resultMode);
                            return tot_n;
                        }
                        tot_n += apnsResponse.Results.Where(tuple => tuple.Item2 == null).Count();
                    }
            }

            if (resultMode != ResultMode.none && !Api.IsWeb)
                showTotN(tot_n, resultMode);

            return tot_n;
        }

        private static void showTotN(int tot_n, ResultMode resultMode)
        {
            if (resultMode == ResultMode.Notify)
            {
                if (tot_n == 0)
                    notifyDelegateVoid1String(Api.Iif_langue(Globals.Langue, "No notification sent!", "Geen notificatie verzonden!", "Aucune notification envoyée !"));
                else if (tot_n == 1)
                    notifyDelegateVoid1String(Api.Iif_langue(Globals.Langue, "1 notification sent!", "1 notificatie verzonden!", "1 notification envoyée !"));
                else if (tot_n > 1)
                    notifyDelegateVoid1String(tot_n.ToString() + " " + Api.Iif_langue(Globals.Langue, "notifications sent!", "notificaties verzonden!", "notifications envoyées !"));
            }
            else
            {
                if (tot_n == 0)
                    Api.Stop(Api.Iif_langue(Globals.Langue, "No notification sent!", "Geen notificatie verzonden!", "Aucune notification envoyée !"));
                else if (tot_n == 1)
                    Api.Stop(Api.Iif_langue(Globals.Langue, "1 notification sent!", "1 notificatie verzonden!", "1 notification envoyée !"));
                else if (tot_n > 1)
                    Api.Stop(tot_n.ToString() + " " + Api.Iif_langue(Globals.Langue, "notifications sent!", "notificaties verzonden!", "notifications envoyées !"));
            }
        }
        public delegate void NotifyDelegateVoid1String(string s);

        public enum ResultMode
        {
            none = 0,
            Stop = 1,
            Notify = 2,
        }

        private static void stop(string message, ResultMode resultMode)
        {
            if (Api.IsWeb || resultMode == ResultMode.none)
                Api.SetLastError(message);
            else if (resultMode == ResultMode.Notify)
                notifyDelegateVoid1String(Api.Iif_langue(Globals.Langue,
                    "Error while sending the notification:",
                    "Fout bij het verzenden van de notificatie:",
                    "Erreur durant l'envoi de la notification :") + " " + message);
            else
                Api.Stop(Api.Iif_langue(Globals.Langue,
                    "Error while sending the notification:",
                    "Fout bij het verzenden van de notificatie:",
                    "Erreur durant l'envoi de la notification :") + " " + message);
        }

        private static string lastOauth2Token; //to avoid multiple requests to reques the same value
        private static DateTime lastOauth2TokenMoment;

        private static async Task<int> SendViaSocketAsync(string message, Guid bundleId, Dictionary<string, object> dicoParams, IPAddress ip, ResultMode resultMode = ResultMode.Notify)
        {
            SocketNotification notification = new SocketNotification
            {
                Message = message,
                BundleId = bundleId.ToString(),
                DicoParams = dicoParams
            };
            string json = Api.JsonConvertSerializeObject(notification);

            try
            {
                IPEndPoint endPoint = new IPEndPoint(ip, 10102);
                using (Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    sender.ReceiveTimeout = 5000;
                    sender.SendTimeout = 5000;
                    await sender.ConnectAsync(endPoint);

                    byte[] msg = Encoding.UTF8.GetBytes(json + "<EOF>");
                    int bytesSent = await sender.SendAsync(msg);

                    byte[] bytes = new byte[1024];
                    // The synchronous Receive keeps to ReceiveTimeout, which an asynchronous one ignores.
                    int bytesRec = sender.Receive(bytes);
                    string receive = Encoding.UTF8.GetString(bytes, 0, bytesRec);

                    sender.Close();
                    if (resultMode != ResultMode.none && !Api.IsWeb)
                        showTotN(1, resultMode);
                    return 1;
                }
            }
            catch (Exception ex)
            {
                stop(ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : ""), resultMode);
                return 0;
            }
        }

        private static int SendViaSocket(string message, Guid bundleId, Dictionary<string, object> dicoParams, IPAddress ip, ResultMode resultMode = ResultMode.Notify)
        {
            SocketNotification notification = new SocketNotification
            {
                Message = message,
                BundleId = bundleId.ToString(),
                DicoParams = dicoParams
            };
            string json = Api.JsonConvertSerializeObject(notification);

            try
            {
                IPEndPoint endPoint = new IPEndPoint(ip, 10102);
                using (Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    sender.ReceiveTimeout = 5000;
                    sender.SendTimeout = 5000;
                    sender.Connect(endPoint);

                    byte[] msg = Encoding.UTF8.GetBytes(json + "<EOF>");
                    int bytesSent = sender.Send(msg);

                    byte[] bytes = new byte[1024];
                    int bytesRec = sender.Receive(bytes);
                    string receive = Encoding.UTF8.GetString(bytes, 0, bytesRec);

                    sender.Close();
                    if (resultMode != ResultMode.none && !Api.IsWeb)
                        showTotN(1, resultMode);
                    return 1;
                }
            }
            catch (Exception ex)
            {
                stop(ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : ""), resultMode);
                return 0;
            }
        }
    }
}
