/*
 * ECR message type: fixes the ASCII message id "P4Y-ECR!" and root tag 0xF0. It protects the body
 * with a CRC32 hash of the body's encoded children, stored in footer element 0x1C on send and
 * compared on receive.
 */
using MelraTec.Utilities;
using System;
using System.Linq;

namespace MelraTec.TlvLib
{
    class TlvMessageEcr : TlvMessage
    {
        public TlvMessageEcr()
            : base("P4Y-ECR!")
        {
        }
        private TlvMessageEcr(MessageType messageType)
            : base("P4Y-ECR!", new TlvConstructed(0xE1), new TlvConstructed(0xE2), new TlvConstructed(0xE3), 0xF0)
        {
            this.mHeaderGroup.AddTlvUInt32AsBcd(0x11, (uint)messageType);
        }
        public TlvMessageEcr(TlvConstructed headerGroup, TlvConstructed bodyGroup, TlvConstructed footerGroup)
            : base("P4Y-ECR!", headerGroup, bodyGroup, footerGroup, 0xF0)
        {
        }
        protected override void SerialisationCallback(Tlv bodyTlv)
        {
            byte[] data = bodyTlv.Value;
            byte[] output = null;
            System.Security.Cryptography.HashAlgorithm checksum = new CRC32();
            output = checksum.ComputeHash(data);
            Tlv tlv = this.mFooterGroup.FindTlv(0x1C);
            // An existing 0x1C element is reused, so serialising twice does not add a second
            // checksum.
            if (tlv == null)
            {
                tlv = new Tlv(0x1C);
                this.mFooterGroup.AddTlv(tlv);
            }
            tlv.Value = output;
        }
        protected override bool DeserialisationCallback(Tlv bodyTlv)
        {
            byte[] data = bodyTlv.Value;
            // An empty body is only logged; it is still checked against the footer.
            if (data.Length == 0)
            {
                System.Diagnostics.Debug.WriteLine("TlvMessageEcr::DeserialisationCallback(): Empty body detected.");
            }
            System.Security.Cryptography.HashAlgorithm checksum = new CRC32();
            byte[] output = checksum.ComputeHash(data);
            Tlv tlv = this.mFooterGroup != null ? this.mFooterGroup.FindTlv(0x1C) : null;
            if (tlv == null)
            {
                // A message without a 0x1C footer element is always rejected.
                return false;
            }
            return output.SequenceEqual(tlv.Value);
        }
    }
}
