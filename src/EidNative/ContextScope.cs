/*
 * Declares a public reader scope enum and an internal context scope enum, each valued 0 to 2 in
 * declaration order.
 */
namespace EidNative
{
    public enum ReaderScope
    {
        Null, User, System
    }

    enum ContextScope
    {
        SCARD_SCOPE_USER,
        SCARD_SCOPE_TERMINAL,
        SCARD_SCOPE_SYSTEM
    }
}
