/*
 * Finds which local address shares a subnet with a given server. GetLocalIp turns the server name
 * into an address, either directly when IsValidIP accepts it or through DNS. It then walks the
 * network interfaces that are up and tests each unicast address against the server with
 * IsInSameSubnet. That test compares the two network addresses GetNetworkAddress computes under
 * the interface's IPv4 mask. Every failure ends in an empty string rather than an exception.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;

namespace WelreRia
{
    public static class Ip
    {
        public static bool IsValidIP(string addr) // http://stackoverflow.com/questions/106179/regular-expression-to-match-hostname-or-ip-address
        {
            string ipPattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
            Regex checkIp = new Regex(ipPattern);
            bool retBool = false;
            if (addr == "") retBool = false;
            else retBool = checkIp.IsMatch(addr, 0);
            return retBool;
        }

        /// <summary>
        /// Returns the network address corresponding to the specified IP address and subnet mask.
        /// http://www.geekpedia.com/code40_Check-if-IP-address-belongs-to-a-subnet.html
        /// </summary>
        /// <param name="address">Source IP address</param>
        /// <param name="subnetMask">Subnet mask</param>
        /// <returns>Network address</returns>
        private static IPAddress GetNetworkAddress(IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            // An IPv4 address is 4 bytes and an IPv6 one 16, so mixing address families lands
            // here; IsInSameSubnet turns the exception into false.
            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++)
                broadcastAddress[i] = (byte)(ipAdressBytes[i] & (subnetMaskBytes[i]));

            return new IPAddress(broadcastAddress);
        }


        // The subnet address (the subnet ID) results from a bitwise AND between the subnet mask and the IP address.
        private static bool IsInSameSubnet(IPAddress address2, IPAddress address, IPAddress subnetMask)
        {
            try
            {
                IPAddress network1 = GetNetworkAddress(address, subnetMask);
                IPAddress network2 = GetNetworkAddress(address2, subnetMask);

                return network1.Equals(network2);
            }
            catch { return false; }
        }

        public static string GetLocalIp(string SqlServer)
        {
            IPAddress ipAddrSqlServer = null;
            // A literal is parsed only if IsValidIP accepts it, so IPv6 literals and zero-leading
            // forms fall through to the DNS lookup below.
            try { if (Ip.IsValidIP(SqlServer)) ipAddrSqlServer = IPAddress.Parse(SqlServer); }
            catch { }
            NetworkInterface[] networkInterfaces;

            if (ipAddrSqlServer == null)
            {
                try
                {
                    // Only the first resolved address is used, which may be IPv6 when the host has
                    // several.
                    IPHostEntry ipHostEntry = Dns.GetHostEntry(SqlServer);
                    if (ipHostEntry.AddressList.Length > 0) ipAddrSqlServer = ipHostEntry.AddressList[0];
                }
                catch { }
            }
            if (ipAddrSqlServer == null) return "";
            networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (ipAddrSqlServer != null)
                foreach (NetworkInterface n in networkInterfaces)
                {
                    // Interfaces that are not up are skipped before any address is tested.
                    if (n.OperationalStatus != OperationalStatus.Up)
                    {
                        continue;
                    }
                    IPInterfaceProperties ipProp = n.GetIPProperties();
                    // For the IPv6 loopback no subnet test is made: the first unicast address of
                    // the first interface that is up is returned, or "" if it has none.
                    if (ipAddrSqlServer.ToString() == "::1")
                    {
                        if (ipProp.UnicastAddresses.Count > 0)
                            return ipProp.UnicastAddresses[0].Address.ToString();
                        else return "";
                    }

                    foreach (UnicastIPAddressInformation ipIfo in ipProp.UnicastAddresses)
                    {
                        if (ipIfo.IPv4Mask != null && ipIfo.IPv4Mask.ToString() != "" && ipIfo.IPv4Mask.ToString() != "0.0.0.0" && IsInSameSubnet(ipIfo.Address, ipAddrSqlServer, ipIfo.IPv4Mask))
                            return ipIfo.Address.ToString();
                    }
                }
            // Reached when no interface that is up holds an address in the server's subnet.
            return "";
        }
    }
}
