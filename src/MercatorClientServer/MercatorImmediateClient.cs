namespace MercatorClientServer
{
    using System.Text;

    /// <summary>
    /// Client to request server on immediate mode
    /// Mercator script are extern to server and send in a buffer to server in a request
    /// </summary>
    public static class MercatorImmediateClient
    {
        public static string Request(string host, string cmd)
        {
            return Request(host, cmd, Encoding.Default);
        }

        public static string Request(string host, string cmd, Encoding encoding)
        {
            string[] ip_port = host.Split(':');

            // Address IP of host
            string sip = ip_port[0].Trim();
            System.Net.IPAddress ip_address = null;
            if (!System.Net.IPAddress.TryParse(sip, out ip_address))
                return "<ERR>IP address is invalid !</ERR>";

            // Port of host
            int port = System.Convert.ToInt32(ip_port[1]);

            // Création d'un end point avec l'adresse et le port
            System.Net.IPEndPoint ep = new System.Net.IPEndPoint(ip_address, port);

            // Connexion au serveur
            System.Net.Sockets.Socket s = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                System.Net.Sockets.SocketType.Stream,
                System.Net.Sockets.ProtocolType.Tcp);

            string rep;
            try
            {
                s.Connect(ep);
            }
            catch (System.Exception e)
            {
                s.Close();
                return "<ERR>Connection to " + sip + ":" + port.ToString() + " : " + e.Message + "</ERR>";
            }

            //
            // Envoi de la commande mercator au serveur - Un seul send
            //
            rep = "";
            try
            {
                byte[] encoded = encoding.GetBytes(cmd.Trim() + "<EOF>");

                int nbytes_sent = s.Send(encoded);

                byte[] buf = new byte[1024];
                int nb;
                // The answer is read while more of it has arrived, so one longer than the buffer
                // comes whole.
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    do
                    {
                        nb = s.Receive(buf);
                        ms.Write(buf, 0, nb);
                    } while (nb > 0 && s.Available > 0);
                    rep = encoding.GetString(ms.ToArray());
                }
            }
            catch (System.Exception e)
            {
                s.Close();
                return "<ERR>Request \"" + cmd + "\" to " + sip + ":" + port.ToString() + " : " + e.Message + "</ERR>";
            }

            //
            // Analyze result
            //
            if (rep == "Unknown command")
            {
                s.Disconnect(false);
                s.Close();
                return "<ERR>Request \"" + cmd + "\" to " + sip + ":" + port.ToString() + " : unknown command !</ERR>";
            }

            // Reception of OK mess from server
            s.Disconnect(false);
            s.Close();
            return "<RET>" + rep + "</RET>";
        }
    }
}
