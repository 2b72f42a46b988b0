namespace EidNative
{
    /// <summary>
    /// Unsigned PCI values for T0, T1 and raw, as single bits 1, 2 and 4.
    /// </summary>
    enum CardPCI : uint
    {
        SCARD_PCI_T0    = 1,
        SCARD_PCI_T1    = 2,
        SCARD_PCI_RAW   = 4
    }
}
