/*
 * Lists the TCP, serial and USB links to a terminal, numbered 0 to 2.
 */
namespace MelraTec.TlvCashRegisterLib
{
    internal enum ConnectionType { Tcp = 0, Serial = 1, Usb = 2 };
}
