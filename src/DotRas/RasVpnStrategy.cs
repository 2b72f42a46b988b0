namespace DotRas
{
    /// <summary>
    /// Specifies a Virtual Private Network (VPN) strategy to follow when attempting to connect.
    /// </summary>
    public enum RasVpnStrategy : int
    {
        /// <summary>
        /// Use PPTP if the device is a PPTP device, L2TP if the device is an L2TP device, and automatically select either PPTP or L2TP, with PPTP tried first, if the device can be either PPTP or L2TP. If the device can be PPTP or L2TP, the behavior is the same as for the Automatically setting for other Windows NT products. 
        /// </summary>
        Default = 0,

        /// <summary>
        /// Use PPTP only. 
        /// </summary>
        PptpOnly = 1,

        /// <summary>
        /// Use PPTP first and then L2TP if PPTP fails. 
        /// </summary>
        PptpFirst = 2,

        /// <summary>
        /// Use L2TP only. 
        /// </summary>
        L2tpOnly = 3,

        /// <summary>
        /// Use L2TP first and then PPTP if L2TP fails. 
        /// </summary>
        L2tpFirst = 4
    }
}
