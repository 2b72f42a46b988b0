/*
 * Sends one notification to many device tokens through a remote push web service, then deletes the
 * tokens the service reports as permanently rejected from the database. Send and SendAsync run the
 * same steps. They set a default timeout, build an ApnsRequest with a fresh guid and a hash
 * derived from it, and post it. A null reply, an error reply or missing Results becomes a response
 * holding only Error. Otherwise failed tokens are picked by their error text and deleted with one
 * parameterized statement, and the service's own response is returned.
 */
namespace WelmeVik;

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MercatorApi;
using MercatorController;
using System.Data.SqlClient;

public class ApnsNotificationClient
{
    /// <summary>
    /// Send data to Apns server
    /// </summary>
    /// <param name="tokens">Tokens</param>
    /// <param name="ini">Ini</param>
    /// <param name="notification">Notification</param>
    /// <returns>Http response</returns>
    public static ApnsResponse Send(string[] tokens, Ini ini, Notification notification)
    {
        // A Timeout of 0 counts as unset and becomes 10; the write goes to the caller's Ini
        // object, so the default stays set after the call returns.
        if (ini.Timeout == 0) ini.Timeout = 10;

        // A new guid per call, hashed by Api.Xsha256 together with fixed text, so each request
        // carries a guid and a matching hash that differ from every other request.
        var guid  = Guid.NewGuid();
        var apnsRequest = new ApnsRequest()
        {
            BundleId     = ini.BundleId,
            Guid         = guid,
            Hash         = Api.Xsha256($"Apns#{guid}!salt-placeholder", Encoding.UTF8),
            Provider     = ini.Provider,
            Notification = notification,
            Tokens       = tokens
        };

        ApnsResponse apnsResponse = xFunctions.xCallWebServiceSync<ApnsResponse>("https://restapi.pushgateway.example/api/Apns", apnsRequest);
        // A null reply means the call itself failed; the reason is taken from
        // xFunctions.xCallWebServiceLastError.
        if (apnsResponse == null) return new ApnsResponse { Error = xFunctions.xCallWebServiceLastError };
        if (!string.IsNullOrEmpty(apnsResponse.Error))
            return
                    new ApnsResponse { Error = apnsResponse.Error }; // In case of error reponse from apns there is no Results
        // Without this check the filter below would throw on a null Results list.
        if (apnsResponse.Results == null) return new ApnsResponse { Error = "ApnsResponse.Results in null!" };

        // Matching is a case-insensitive substring test on the error text, so ("b",
        // "BadDeviceToken") or ("c", "410 Unregistered") is selected while ("a", null) or ("d",
        // "TooManyRequests") is not; only Item1, the token, is kept.
        var tokensToDeactivate = apnsResponse.Results.Where(tuple => !string.IsNullOrWhiteSpace(tuple.Item2)
                                                                   && (tuple.Item2.Contains("BadDeviceToken", StringComparison.InvariantCultureIgnoreCase)
                                                                   || tuple.Item2.Contains("InvalidProviderToken", StringComparison.InvariantCultureIgnoreCase)
                                                                   || tuple.Item2.Contains("ExpiredToken", StringComparison.InvariantCultureIgnoreCase)
                                                                   || tuple.Item2.Contains("Unregistered", StringComparison.InvariantCultureIgnoreCase)))
                                 .Select(tuple => tuple.Item1)
                                 .ToList();

        if (tokensToDeactivate.Any())
        {
            using (var command = new SqlCommand())
            {
                var parameterNames = new List<string>();
                for (int i = 0; i < tokensToDeactivate.Count; i++)
                {
                    parameterNames.Add("@token" + i);
                    // One parameter per token, named @token0, @token1 and so on, so token values
                    // never enter the SQL text; a null token is bound as DBNull.Value.
                    command.Parameters.AddWithValue("@token" + i, (object)tokensToDeactivate[i] ?? DBNull.Value);
                }
                // Table and column names cannot be parameters, so they are spliced in from Ini as
                // written; for two tokens the text ends in "in (@token0,@token1)".
                command.CommandText = $"delete from {ini.TokensTable} where {ini.TokenIdColumn} in ({string.Join(",", parameterNames)})";
                var result = Api.SqlExec(Api.GetServer(), command);
            }
        }

        // Returns the full Results list, including tokens that succeeded or failed for other
        // reasons.
        return apnsResponse;
    }

    /// <summary>
    /// Send data to Apns server
    /// </summary>
    /// <param name="tokens">Tokens</param>
    /// <param name="ini">Ini</param>
    /// <param name="notification">Notification</param>
    /// <returns>Http response</returns>
    public static async Task<ApnsResponse> SendAsync(string[] tokens, Ini ini, Notification notification)
    {
        // Same steps as Send; only the web call and the delete are awaited, and the delete passes
        // null as a third argument to Api.SqlExecAsync.
        if (ini.Timeout == 0) ini.Timeout = 10;

        var guid  = Guid.NewGuid();
        var apnsRequest = new ApnsRequest()
        {
            BundleId     = ini.BundleId,
            Guid         = guid,
            Hash         = Api.Xsha256($"Apns#{guid}!salt-placeholder", Encoding.UTF8),
            Provider     = ini.Provider,
            Notification = notification,
            Tokens       = tokens
        };

        ApnsResponse apnsResponse = await xFunctions.xCallWebService<ApnsResponse>("https://restapi.pushgateway.example/api/Apns", apnsRequest);
        if (apnsResponse == null) return new ApnsResponse { Error = xFunctions.xCallWebServiceLastError };
        if (!string.IsNullOrEmpty(apnsResponse.Error))
            return
                    new ApnsResponse { Error = apnsResponse.Error }; // In case of error reponse from apns there is no Results
        if (apnsResponse.Results == null) return new ApnsResponse { Error = "ApnsResponse.Results in null!" };

        var tokensToDeactivate = apnsResponse.Results.Where(tuple => !string.IsNullOrWhiteSpace(tuple.Item2)
                                                                   && (tuple.Item2.Contains("BadDeviceToken", StringComparison.InvariantCultureIgnoreCase)
                                                                   || tuple.Item2.Contains("InvalidProviderToken", StringComparison.InvariantCultureIgnoreCase)
                                                                   || tuple.Item2.Contains("ExpiredToken", StringComparison.InvariantCultureIgnoreCase)
                                                                   || tuple.Item2.Contains("Unregistered", StringComparison.InvariantCultureIgnoreCase)))
                                 .Select(tuple => tuple.Item1)
                                 .ToList();

        if (tokensToDeactivate.Any())
        {
            using (var command = new SqlCommand())
            {
                var parameterNames = new List<string>();
                for (int i = 0; i < tokensToDeactivate.Count; i++)
                {
                    parameterNames.Add("@token" + i);
                    command.Parameters.AddWithValue("@token" + i, (object)tokensToDeactivate[i] ?? DBNull.Value);
                }
                command.CommandText = $"delete from {ini.TokensTable} where {ini.TokenIdColumn} in ({string.Join(",", parameterNames)})";
                var result = await Api.SqlExecAsync(Api.GetServer(), command, null);
            }
        }

        return apnsResponse;
    }
}
