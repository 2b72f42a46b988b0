/*
 * The CZAM terminal type that Globals.payTermCzam holds and eId reads cards through. Its driver
 * files (PayTermCzam.cs, .2, .3, _2_0_5) are another version with hidden strings and stay out of
 * the build; nothing assigns Globals.payTermCzam, so this declaration keeps the field's type, the
 * card content eId reads, and that behaviour.
 */
using System;

namespace ZenmeRio
{
    public partial class PayTermCzam
    {
        public partial class eIdContent
        {
            public string name, cardNumber, chipNumber, nationalNumber, firstName1, firstName2, firstName3, birthPlace, nationality, gender;
            public DateTime birthDate, beginValidityDate, endValidityDate;
            public string street, houseNumber, boxNumber, zIPCode, municipality, country;
            public byte[] picture;
        }

        /// <summary>The CZAM driver is not in this build.</summary>
        public eIdContent RequestEid(bool identity, bool address, bool picture) => throw new NotSupportedException("CZAM");
    }
}
