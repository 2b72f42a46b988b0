/*
 * Starts Mercator on a data folder: the main form as the controller's user interface, the
 * controller initialised with the day's handshake, the parameters handed over, and the database of
 * the folder opened when it has a mercator.connection.
 * Usage: MercatorUi.exe <data folder> [F|N|E|D] [user id]
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using MercatorApi;
using MercatorController;

namespace MercatorUi
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            string repData = args.Length > 0 ? args[0] : Environment.CurrentDirectory;
            ApiLangues langue = args.Length > 1 ? (ApiLangues)Enum.Parse(typeof(ApiLangues), args[1], true) : ApiLangues.F;
            string userId = args.Length > 2 ? args[2] : "";
            using (MainForm mainForm = Start(repData, langue, userId, ""))
                Application.Run(mainForm);
        }

        /// <summary>
        /// Hands the session to the controller as the host does and returns the main form.
        /// mercatorOptions is the licence options string; the host passes it unchanged.
        /// </summary>
        public static MainForm Start(string repData, ApiLangues langue, string userId, string mercatorOptions)
        {
            repData = Api.AddBS(repData);
            Api.ApiLangue = langue;
            MainForm mainForm = new MainForm(repData);
            Api.iw = mainForm;

            General.InitController(repData, langue, 1090, new Version("10.10"), mercatorOptions, "", "MFACT",
                Api.Xsha1(mercatorOptions + "ControLler$" + repData + "|" + Today), mainForm, mainForm.Notify);

            SmartDictionary<string, string> parameters = new SmartDictionary<string, string>("Params");
            SmartDictionary<string, string> paramIdentif = new SmartDictionary<string, string>("ParamIdentif");
            SmartDictionary<string, string> paramPos = new SmartDictionary<string, string>("ParamPos");
            parameters["NOM_UTIL"] = Environment.UserName;
            parameters["DEV_EUR"] = "EUR";
            General.UpdateParams(ref parameters, ref paramIdentif, ref paramPos, Api.Xsha1("ControLler$" + parameters["NOM_UTIL"] + "|" + Today));

            if (System.IO.File.Exists(repData + "mercator.connection"))
                mainForm.OpenDatabase(userId);
            return mainForm;
        }

        private static string Today => DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo);
    }
}
