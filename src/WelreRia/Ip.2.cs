using System;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.NetworkInformation;

namespace WelreRia
{
	public static class Ip
	{
        public static bool IsValidIP(string addr)
        {
            // create our match pattern
            string pattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
            // create our Regular Expression object
            Regex check = new Regex(pattern);
            // boolean variable to hold the status
            bool valid = false;
            // check to make sure an ip address was provided
            if (addr == "")
            // no address provided so return false
                valid = false;
            else
                // address provided so use the IsMatch Method
                // of the Regular Expression object
                valid = check.IsMatch(addr, 0);
            // return the results
            return valid;
        }

		private static IPAddress GetIPv4NetworkAddress(IPAddress ipaddress, IPAddress subnetMask)
		{
			byte[] ipAdressBytes = ipaddress.GetAddressBytes();
			byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

			if (ipAdressBytes.Length != subnetMaskBytes.Length)
				throw new ArgumentException("Lengths of IP address and subnet mask do not match.");

			byte[] broadcastAddress = new byte[ipAdressBytes.Length];
			for (int i = 0; i < broadcastAddress.Length; i++)
			{
				broadcastAddress[i] = (byte)(ipAdressBytes[i] & (subnetMaskBytes[i]));
			}
			return new IPAddress(broadcastAddress);
		}

		private static bool SameSubnet4(IPAddress ipadress1,
																		IPAddress ipAdress2,
																		IPAddress subnetMask)
		{
			try
			{
				IPAddress network1 = GetIPv4NetworkAddress(ipadress1, subnetMask);
				IPAddress network2 = GetIPv4NetworkAddress(ipAdress2, subnetMask);

				return network1.Equals(network2);
			}
			catch
			{
				return false;
			}
		}
    public static string GetLocalIp(string SqlServer)
    {
	    // we try to use SqlServer ip address if set
	    IPAddress targetIp = null;
	    try
	    {
		    if (IsValidIP(SqlServer))
			    targetIp = IPAddress.Parse(SqlServer);
	    }
	    catch { }

	    // if there was no IP address... we try to use SqlServer hostname
	    if (targetIp == null)
	    {
		    try
		    {
			    var host = System.Net.Dns.GetHostEntry(SqlServer);
			    if (host.AddressList.Length > 0)
				    targetIp = host.AddressList[0];
		    }
		    catch { }
	    }
	    if (targetIp == null)
		    return "";

	    var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
	    foreach (NetworkInterface networkInterface in networkInterfaces)
	    {
		    if (networkInterface.OperationalStatus != OperationalStatus.Up)
			    continue;
		    var properties = networkInterface.GetIPProperties();

		    if (targetIp.ToString() == $"::1")
		    {
			    if (properties.UnicastAddresses.Count > 0)
				    return properties.UnicastAddresses[0].Address.ToString();

			    return "";
		    }
		    foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
		    {
			    if (address.IPv4Mask != null &&
			        address.IPv4Mask.ToString() != "" &&
			        address.IPv4Mask.ToString() != "0.0.0.0" &&
			        SameSubnet4(address.Address, targetIp, address.IPv4Mask))
				    return address.Address.ToString();
		    }
	    }
	    return "";
    }
	}
}
