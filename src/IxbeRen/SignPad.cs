/*
 * The signature pads: SignPad is what a host asks for a signature (GetSignature gives the image, or
 * null when the pad is off or the signing failed); SignPadPenguin gets it from a phone through
 * PenguinForm; ISignPadPenguin is what a billing customizer implements for the signature of a PDF
 * through Ok!Sign (SignPadPenguinOkSign).
 */
using MercatorApi;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace IxbeRen
{
    public abstract class SignPad
    {
        protected bool enabled;

        /// <summary>
        /// Is sha1 the day hash of playerId: a given sha1 only matches on the day it was made for.
        /// </summary>
        protected static bool isDayHash(string playerId, string sha1) =>
            sha1 == Api.Xsha1Internal(Api.LeftInternal(playerId, 17) + "SALT_PLACEHOLDER" + DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo));

        public abstract string Lib { get; }

        public abstract Image GetSignature(Form owningForm, string msg);
    }

    public interface ISignPadPenguin
    {
        SignPadPenguinRet FormDescriptorForOkSign(Form owningForm);
    }

    /// <summary>
    /// Signature drawn on a phone: PenguinForm reads _playerId and _timeOutSignature from it.
    /// </summary>
    public class SignPadPenguin : SignPad
    {
        internal string _playerId;
        internal int _timeOutSignature;

        public override string Lib { get { return "CalvoRia"; } }

        public SignPadPenguin(string playerId, string timeOutSignature, string sha1)
        {
            if (!isDayHash(playerId, sha1))
                throw new ApplicationException("Impossible to instanciate CalvoRia signature with these parameters !");

            _playerId = playerId;
            _timeOutSignature = Api.Max(Api.ValSafeInt(timeOutSignature), 20);
            enabled = !string.IsNullOrEmpty(playerId);
        }

        public override Image GetSignature(Form owningForm, string msg)
        {
            if (!enabled)
                return null;

            using (PenguinForm frm = new PenguinForm(this, msg))
            {
                frm.ShowDialog(owningForm);
                if (frm.DialogResult == DialogResult.No)
                    Api.Stop(frm.retString, owningForm);
                if (frm.DialogResult != DialogResult.OK)
                    return null;
                return Image.FromStream(new MemoryStream(frm.retBytes));
            }
        }
    }
}
