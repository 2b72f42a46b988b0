/*
 * Groups the server utility, request and response for one client. Server and Request are set
 * before HttpResponse receives this context, so both are already available when its constructor
 * runs.
 */
namespace ObveRen
{
    public class HttpContext
    {
        internal HttpContext(ObveRen.HttpClient client)
        {
            Server = client.Server.ServerUtility;
            Request = new HttpRequest(client);
            Response = new HttpResponse(this);
        }

        public HttpServerUtility Server { get; private set; }
        public HttpRequest Request { get; private set; }
        public HttpResponse Response { get; private set; }
    }
}
