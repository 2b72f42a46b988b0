using SautinSoft;
using System;
using System.Data;
using System.IO;
using System.Net.Sockets;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;

namespace MercatorClientServer
{
    public static class MercatorImmediateClient
    {

        /// <summary>
        /// Send a request via TCP.
        /// </summary>
        /// <param name="host">IP address and port (such as "192.168.10.44:38602")</param>
        /// <param name="cmd">Request to send to server</param>
        public static String Request(String host, String cmd)
        {
            return Request(host, cmd, Encoding.Default);
        }

        /// <summary>
        /// Send a request via TCP.
        /// </summary>
        /// <param name="host">IP address and port (such as "192.168.10.44:38602")</param>
        /// <param name="cmd">Request to send to server</param>
        public static String Request(String host, String cmd, Encoding encoding)
        {
            string[] tableau = host.Split(':');
            String ip = tableau[0].Trim();
            System.Net.IPAddress ipAddress = null;
            if (!System.Net.IPAddress.TryParse(ip, out ipAddress))
            {
                return "<ERR>IP address is invalid !</ERR>";
            }
            else
            {
                int port = Convert.ToInt32(tableau[1]);
                //on crée notre objet de type IPEndPoint opour faire référence à notre serveur
                //c'est-à-dire que le ipEndPoint détient l'adresse IP de notre serveur ainsi que le port
                System.Net.IPEndPoint ipEndPoint = new System.Net.IPEndPoint(ipAddress, port);
                //On instancie notre objet Socket avec comme paramètre : 
                //AddressFamily : spécifie le schéma d'adressage que l'instance de System.Net.Sockets.
                //Socket peut utilizer pour se résoudre --> InterNetwork <-- dans notre cas
                //SocketType : le type de communication --> Stream <-- comme indiqué, il s'agit une communication par flux de données qui utilise un en-tête ENTET1
                System.Net.Sockets.Socket socketSend = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                //Socket.Connect : établit une connexion avec l'ordinateur spécifié par les paramètres remoteHost et remotePort.
                //ipEndPoint : Un objet System.Net.IPEndPoint qui indique l'adresse IP et le numéro de port du système distant
                try
                {
                    socketSend.Connect(ipEndPoint);
                }
                catch (Exception e)
                {
                    socketSend.Close();
                    return "<ERR>Connection to " + ip + ":" + port.ToString() + " : " + e.Message + "</ERR>";
                }

                String cmdRet = "";
                try
                {
                    byte[] CB = encoding.GetBytes(cmd.Trim() + "<EOF>");
                    int envoiResult = socketSend.Send(CB);
                    byte[] IdCnx = new byte[1024];
                    int recResult1;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        do
                        {
                            recResult1 = socketSend.Receive(IdCnx);
                            ms.Write(IdCnx, 0, recResult1);
                        } while (recResult1 > 0 && socketSend.Available > 0);
                        cmdRet = encoding.GetString(ms.ToArray());
                    }
                }
                catch (Exception E)
                {
                    try { socketSend.Disconnect(false); } catch (Exception) { }
                    socketSend.Close();
                    return "<ERR>Request \"" + cmd + "\" to " + ip + ":" + port.ToString() + " : " + E.Message + "</ERR>";
                }
                if (cmdRet == "Unknown command")
                {
                    socketSend.Disconnect(false);
                    socketSend.Close();
                    return "<ERR>Request \"" + cmd + "\" to " + ip + ":" + port.ToString() + " : unknown command !</ERR>";
                }
                else
                {
                    socketSend.Disconnect(false);
                    socketSend.Close();
                    return "<RET>" + cmdRet + "</RET>";
                }
            }
        }
    }

    public class EncryptionUtils
    {
        // Random number generator for creating passwords and salt values.
        private static System.Security.Cryptography.RNGCryptoServiceProvider rng =   new System.Security.Cryptography.RNGCryptoServiceProvider();
        public static byte[] GetRandomBytes(int length,bool addByte)
        {
            if (addByte && length>255) throw new ArgumentException("Length must be 1 byte <256");
          // Create space to hold the password and the salt and a number.
          byte[] ret = new byte[length + (addByte ? 1 : 0)];
          // Fill the array with random bytes.
          rng.GetBytes(ret);
            if (addByte) ret[0] = (byte)length;

          return ret;
        }
    }
}
