/*
 * Exercises DalsaTia.HttpClient's JSON verbs against the HttpStore stub, which each test's
 * constructor starts on a free port and Dispose stops, so every test begins with an empty customer
 * store. A new client is built for each call, with JSON content and accept headers. Responses are
 * mapped onto Customer, whose lower-case properties match the JSON keys. Errors come back through
 * an out parameter or the second tuple element rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using ValreZo;
using Xunit;

namespace Mercator.Tests
{
    /// <summary>
    /// DalsaTia.HttpClient against the REST stand-in stubs/HttpStore on 127.0.0.1.
    /// </summary>
    public sealed class HttpClientTests : IDisposable
    {
        public class Customer
        {
            public string id { get; set; }
            public string name { get; set; }
            public int points { get; set; }
        }

        private readonly Process server;
        private readonly string baseUrl;

        public HttpClientTests()
        {
            server = LocalServer.StartStub("HttpStore", "0", out int port);
            baseUrl = $"http://127.0.0.1:{port}/customers";
        }

        public void Dispose()
        {
            if (!server.HasExited) server.Kill();
            server.Dispose();
        }

        private DalsaTia.HttpClient client(string url)
        {
            var http = DalsaTia.HttpClient.Create(url);
            http.ContentType = "application/json; charset=utf-8";
            http.Accept = "application/json";
            return http;
        }

        [Fact]
        public void Post_get_put_patch_and_delete_map_json_both_ways()
        {
            string error;
            // The server assigns id, and every later item URL is built from it.
            Customer created = client(baseUrl).PostData<Customer>("{\"name\":\"Anne\",\"points\":5}", out error);
            Assert.Null(error);
            Assert.Equal("Anne", created.name);
            string url = baseUrl + "/" + created.id;

            Assert.Equal(5, client(url).GetData<Customer>(out error).points);
            // PUT replaces the whole record, so both the name and the points change.
            Assert.Equal(7, client(url).PutData<Customer>("{\"name\":\"Anne B.\",\"points\":7}", out error).points);
            // PATCH sends only points: name keeps its PUT value while points becomes 9.
            Customer patched = client(url).PostPatchData<Customer>(ValreZoClass.PostPachEnum.PATCH, "{\"points\":9}", out error);
            Assert.Null(error);
            Assert.Equal("Anne B.", patched.name);
            Assert.Equal(9, patched.points);
            // The store starts empty for each test, so the list holds just this customer.
            Assert.Single(client(baseUrl).GetData<List<Customer>>(out error));

            // The response body is read as a string and ignored; only the error is checked.
            client(url).DeleteData<string>(out error);
            Assert.Null(error);
            // After deletion, a read returns null with the server's not-found message in error.
            Assert.Null(client(url).GetData<Customer>(out error));
            Assert.Contains("not found", error);
        }

        [Fact]
        public async Task The_async_calls_and_the_json_updater_work_too()
        {
            var (created, error) = await client(baseUrl).PostDataAsync<Customer>("{\"name\":\"Bob\",\"points\":1}");
            Assert.Null(error);
            // The updater rewrites the raw JSON before it is mapped, turning "points":1 into
            // "points":100, so reading 100 proves it ran. The match requires a body with no spaces
            // around the colon.
            var (read, error2) = await client(baseUrl + "/" + created.id).GetDataAsync<Customer>(json => json.Replace("\"points\":1", "\"points\":100"));
            Assert.Null(error2);
            Assert.Equal(100, read.points);
            // An unknown id yields a null value, with the message in the second element.
            var (missing, error3) = await client(baseUrl + "/nobody").GetDataAsync<Customer>();
            Assert.Null(missing);
            Assert.Contains("nobody not found", error3);
        }
    }
}
