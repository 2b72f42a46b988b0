/*
 * Stand-in for EIDMW, the COM interop of the Windows eID middleware that eId's last back-end
 * calls. The middleware (and COM) can't be had here: Init answers that no reader is available,
 * and the map collections hold no values, so eId reports its "SmartCard reader" failure.
 */
using System;

namespace EIDMW
{
    public class RetStatus
    {
        private readonly int general;
        internal RetStatus(int general) { this.general = general; }
        public int GetGeneral() => general;
    }

    public interface MapCollection
    {
        object GetValue(string key);
    }

    public class MapCollectionClass : MapCollection
    {
        public object GetValue(string key) => DBNull.Value;
    }

    public interface CertifCheck { }

    public class CertifCheckClass : CertifCheck { }

    public class EIDlibClass
    {
        /// <summary>General status 1: no middleware, so no reader.</summary>
        public RetStatus Init(string readerName, int ocsp, int crl, out int handle)
        {
            handle = 0;
            return new RetStatus(1);
        }

        public void Exit() { }

        public void GetID(out MapCollection map, out CertifCheck check) { map = new MapCollectionClass(); check = new CertifCheckClass(); }
        public void GetAddress(out MapCollection map, out CertifCheck check) { map = new MapCollectionClass(); check = new CertifCheckClass(); }
        public void GetPicture(out MapCollection map, out CertifCheck check) { map = new MapCollectionClass(); check = new CertifCheckClass(); }
    }
}
