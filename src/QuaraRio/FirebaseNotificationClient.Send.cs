/*
 * Posts one FCM message to each device in turn and records a per-device outcome. For each device
 * the shared payload's token is overwritten, a new HTTP client is built against the project's
 * messages:send endpoint, and any error text is stored, with null meaning success. Tokens whose
 * error names a registration failure are collected and deleted from the configured token table in
 * one parameterized statement after the loop. Send and SendAsync follow the same steps, and both
 * may write a default timeout back into the caller's Ini.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Threading.Tasks;
#pragma warning disable CS8618, CS8625, CS8602, CS8603

using System.Data;
using System.Data.SqlClient;

namespace QuaraRio;

public partial class FirebaseNotificationClient
{
    /// <summary>
    /// Results follows device order. On the null-devices path only Exception is set and Results
    /// stays null.
    /// </summary>
    public class SendResult
    {
        public List<(DeviceDescriptor descriptor, string result)> Results { get; set; }
        public Exception Exception { get; set; }
    }

    public static SendResult Send(
        List<DeviceDescriptor> devices, Ini ini, RequestPayload payload)
    {
        // Zero counts as unset and becomes 10, written back into the caller's Ini, then scaled by
        // 1000 below (10 becomes 10000).
        if (ini.Timeout == 0)
            ini.Timeout = 10;

        // The error text comes from MercatorApi.Api.LastError, not from this method.
        if (devices == null) // empty is OK, null means we aren't authorized
            return new SendResult()
            {
                Exception = new ApplicationException(MercatorApi.Api.LastError)
            };

        var extinctTokens = new List<string>();
        var sendResult = new SendResult();
        sendResult.Results = new();

        foreach (var device in devices)
        {
            // One payload object is reused, so requests run one at a time, and a null Message
            // throws here.
            payload.Message.Token = device.Token; // Set token

            // A null project falls back to "calvoria"; a set one is lower-cased before going into
            // the URL.
            var http = DalsaTia.HttpClient.Create(
                "https://fcm.googleapis.com/v1/projects/" + 
                (ini.FireBaseProject?.ToLower() ?? "calvoria")
                + "/messages:send");
            http.Timeout = ini.Timeout * 1000;
            http.Headers.Add("Authorization: Bearer " + ini.Oauth2Token);
            http.Headers.Add($"Sender: id={ini.SenderId}");
            http.ContentType = "application/json";
            // The reply body is not read; only the error text decides the outcome.
            var response = http.PostData<FirebaseResponse>(
                MercatorApi.Api.JsonConvertSerializeObject(payload, pretty:true), out string exception);

            if (exception != null)
                sendResult.Results.Add((device, exception));
            else 
                sendResult.Results.Add((device, null));
            
            // Invalid tokens must be removed
            if (exception != null
                && (exception.Contains("InvalidRegistration", StringComparison.InvariantCultureIgnoreCase)
                    || exception.Contains("NotRegistered", StringComparison.InvariantCultureIgnoreCase)
                    || exception.Contains("MissingRegistration", StringComparison.InvariantCultureIgnoreCase)))
            {
                extinctTokens.Add(device.Token);
            }
        }
        
        // Three dead tokens give "delete from T where token in (@token0,@token1,@token2)". Table
        // and column names are formatted in from Ini, while token values go in as parameters.
        if (extinctTokens.Any())
        {
            using var command = new SqlCommand();
            var parameterNames = extinctTokens.Select((token, index) => "@token" + index).ToList();
            command.CommandText = string.Format(
                "delete from {0} where {1} in ({2})",
                ini.TokensTable, 
                ini.TokenIdColumn,
                string.Join(",", parameterNames)
            );
            for (int i = 0; i < extinctTokens.Count; i++)
                command.Parameters.AddWithValue(parameterNames[i], extinctTokens[i]);
            // sendResult does not reflect whether this delete succeeds.
            bool ret = MercatorApi.Api.SqlExec(
                MercatorApi.Api.GetServer(),
                command);
        }

        return sendResult;
    }
    
    /// <summary>
    /// Same steps as Send, but the post and the delete are awaited.
    /// </summary>
    public static async Task<SendResult> SendAsync(
        List<DeviceDescriptor> devices, Ini ini, RequestPayload payload)
    {
        if (ini.Timeout == 0)
            ini.Timeout = 10;

        if (devices == null) // empty is OK, null means we aren't authorized
            return new SendResult()
            {
                Exception = new ApplicationException(MercatorApi.Api.LastError)
            };

        var extinctTokens = new List<string>();
        var sendResult = new SendResult();
        sendResult.Results = new();

        foreach (var device in devices)
        {
            payload.Message.Token = device.Token; // Set token

            var http = DalsaTia.HttpClient.Create(
                "https://fcm.googleapis.com/v1/projects/" + 
                (ini.FireBaseProject?.ToLower() ?? "calvoria")
                + "/messages:send");
            http.Timeout = ini.Timeout * 1000;
            http.Headers.Add("Authorization: Bearer " + ini.Oauth2Token);
            http.Headers.Add($"Sender: id={ini.SenderId}");
            http.ContentType = "application/json";
            // Item2 of the returned tuple plays the part of Send's out error string.
            var response = await http.PostDataAsync<FirebaseResponse>(
                MercatorApi.Api.JsonConvertSerializeObject(payload, pretty:true));

            if (response.Item2 != null)
                sendResult.Results.Add((device, response.Item2));
            else 
                sendResult.Results.Add((device, null));
            
            // Invalid tokens must be removed
            if (response.Item2 != null
                && (response.Item2.Contains("InvalidRegistration", StringComparison.InvariantCultureIgnoreCase)
                    || response.Item2.Contains("NotRegistered", StringComparison.InvariantCultureIgnoreCase)
                    || response.Item2.Contains("MissingRegistration", StringComparison.InvariantCultureIgnoreCase)))
            {
                extinctTokens.Add(device.Token);
            }
        }
        
        if (extinctTokens.Any())
        {
            using var command = new SqlCommand();
            var parameterNames = extinctTokens.Select((token, index) => "@token" + index).ToList();
            command.CommandText = string.Format(
                "delete from {0} where {1} in ({2})",
                ini.TokensTable, 
                ini.TokenIdColumn,
                string.Join(",", parameterNames)
            );
            for (int i = 0; i < extinctTokens.Count; i++)
                command.Parameters.AddWithValue(parameterNames[i], extinctTokens[i]);
            // As in Send, the delete outcome is not copied into sendResult.
            MercatorApi.RetSqlExecAsync ret = 
                await MercatorApi.Api.SqlExecAsync(
                    server:MercatorApi.Api.GetServer()
                    , command);
        }

        return sendResult;
    }
}
