using System.ComponentModel;

namespace DotRas
{
    /// <summary>
    /// Specifies the type of device that will be used to establish a dial-up or virtual private networking (VPN) connection.
    /// </summary>
    [TypeConverter(typeof(RasDeviceTypeConverter))]
    public enum RasDeviceType : int
    {
        /// <summary>
        /// Uses a modem as the dial-up device.
        /// </summary>
        Modem = 0,

        /// <summary>
        /// Uses an Integrated Services Digital Network (ISDN) adapter as the dial-up device.
        /// </summary>
        Isdn,

        /// <summary>
        /// Uses an X.25 adapter as the dial-up device.
        /// </summary>
        X25,

        /// <summary>
        /// Specified that a VPN connection is being made.
        /// </summary>
        Vpn,

        /// <summary>
        /// Uses a packet assembler and disassembler as the communication device.
        /// </summary>
        Pad,

        /// <summary>
        /// Uses a generic non-Microsoft adapter as the communication device.
        /// </summary>
        Generic,

        /// <summary>
        /// Uses a serial port as the communication device.
        /// </summary>
        Serial,

        /// <summary>
        /// Uses Frame Relay as the communication device.
        /// </summary>
        FrameRelay,

        /// <summary>
        /// Uses Asynchronous Transfer Mode (ATM) as the communication device.
        /// </summary>
        Atm,

        /// <summary>
        /// Uses a Synchronous Optical Network (SONET) device as the communication device.
        /// </summary>
        Sonet,

        /// <summary>
        /// Uses a switched 56K adapter as the communication device.
        /// </summary>
        SW56,

        /// <summary>
        /// Uses an Infrared Data Association (IrDA) adapter as the communication device.
        /// </summary>
        Irda,

        /// <summary>
        /// Uses a parallel port as the communication device.
        /// </summary>
        Parallel,

        /// <summary>
        /// Uses a Point-to-Point Protocol over Ethernet (PPPoE) connection as the communication device.
        /// </summary>
        PPPoE
    }
}
