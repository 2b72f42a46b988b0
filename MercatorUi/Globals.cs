/*
 * The classes of the host that the libraries look up by name in the assembly that called
 * General.InitController, with the members they read.
 */
namespace MercatorUi
{
    public static class Globals
    {
        public static int DEC_DEV_B_PU => 2;

        public static string DatabaseName { get; internal set; } = "";

        public static bool IsMercatorSelfScan => false;
    }

    namespace Reporting
    {
        public static class ReportingStatic
        {
            /// <summary>
            /// The report engine of the host; none is started here.
            /// </summary>
            public static object Reporting { get; set; }
        }
    }
}
