using System.Data;
using System.Text;
using CalvoRia.Classes;
using Newtonsoft.Json;

namespace CalvoRia
{
    /// <summary>
    /// The client: hands the pages, dialogs and customizers the delegates that reach the server
    /// (PenguinToTunnel) and opens its window on the main page.
    /// </summary>
    public class App : Application
    {
        /// <summary>The server's address, such as http://127.0.0.1:5000 (the start's argument).</summary>
        public static string ServerUrl { get; set; }

        /// <summary>The device's key and configuration on that server (the start's arguments).</summary>
        public static string Key { get; set; }
        public static string Config { get; set; }

        readonly MainPage mainPage;

        public App(MainPage mainPage)
        {
            this.mainPage = mainPage;
            new PenguinToTunnel(runSql, null, null, () => Colors.Orange, null, null, null, null, () => ServerUrl, httpClient, null, null, EditBillingPage.Open);
        }

        protected override Window CreateWindow(IActivationState activationState) => new Window(new NavigationPage(mainPage));

        /// <summary>A client for the server's url, signed with the device's key (CalvoRiaClient).</summary>
        static DalsaTia.HttpClient httpClient(string url)
        {
            DalsaTia.HttpClient client = CalvoRiaClient.GetHttpClient(out _, Key, Config, MercatorApi.Api.MachineId(out _), DeviceInfo.Current.Name);
            client.Url = url;
            return client;
        }

        /// <summary>The query run by the server; its tables, or the error.</summary>
        static async Task<(DataSet ds, string error)> runSql(string reqSql, RunSqlDescriptor.Parameter[] parameters, bool fromCustomPage)
        {
            var descriptor = new RunSqlDescriptor { ReqSql = reqSql, Parameters = parameters, FromCustomPage = fromCustomPage, Langue = MercatorApi.Api.ApiLangue.ToString() };
            using (var client = httpClient(ServerUrl + "/api/RunSql"))
            using (var content = new StringContent(JsonConvert.SerializeObject(descriptor), Encoding.UTF8, "application/json"))
            {
                var (result, error) = await client.PostDataAsync<RunSqlResult>(content);
                if (error != null || result.Error != null)
                    return (null, error ?? result.Error);
                DataSet ds = MercatorApi.Api.DataSetFromXmlString(result.Xml, "ds", out string xmlError);
                return (ds, xmlError);
            }
        }
    }
}
