/*
 * Plain data holder of six string properties; each stays null until set, since the constructor
 * assigns nothing.
 */
namespace CalvoRia.Classes
{
    public class Voucher
    {
        public string DepotDef { get; set; }

        public string NomUtil { get; set; }

        public string NomSite { get; set; }

        public string Options { get; set; }

        public string Appl { get; set; }

        public string Version { get; set; }

        public Voucher()
        {

        }
    }
}
