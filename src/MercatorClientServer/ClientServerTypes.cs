/*
 * Declares the types shared by the client/server networking code: enums for direction, encryption,
 * IP family and message framing, byte codes for parameter kinds, and delegate signatures for
 * connection events. Each connection delegate receives the ClientInfo concerned, and the read
 * variants carry text, a byte buffer with its valid length, or a message code.
 */
namespace MercatorClientServer;


public enum ClientDirection
{
      In
    , Out
    , Left
    , Right
    , Both
}


public delegate bool ClientEvent(Server serv, ClientInfo new_client);
public delegate void ConnectionClosed(ClientInfo ci);
public delegate void ConnectionNotify(ClientInfo ci);
public delegate void ConnectionRead(ClientInfo ci, string text);
public delegate void ConnectionReadBytes(ClientInfo ci, byte[] bytes, int len);
public delegate void ConnectionReadMessage(ClientInfo ci, uint code, byte[] bytes, int len);
public delegate void ConnectionReadPartialMessage(ClientInfo ci, uint code, byte[] bytes, int start, int read, int sofar, int totallength);


public enum EncryptionType
{
      None
    , ServerKey
    , ServerRSAClientKey
}


public enum IpAddressFamily
{
      ipV4
    , ipV6
    , ipV4ipV6
}


public enum MessageType
{
      Unmessaged
    , EndMarker
    , Length
    , CodeAndLength
}


/// <summary>
/// Holds byte constants rather than enum members, so the values compare or write as a byte with no
/// cast; the struct has no instance fields.
/// </summary>
public struct ParameterType
{
    public const byte Unparameterised = 0;
    public const byte Int = 1;
    public const byte Uint = 2;
    public const byte String = 3;
    public const byte Byte = 4;
    public const byte StringArray = 5;
}
