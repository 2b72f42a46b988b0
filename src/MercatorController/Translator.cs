/*
 * Picks text for an ApiLangues value. F returns the text unchanged, D has two fixed overrides, and
 * everything else goes through Api.Iif_langue with the default text.
 */
using MercatorApi;

namespace MercatorController
{
	internal class Translator
	{
		internal static string Translate(ApiLangues langue, string text)
		{
			if (langue == ApiLangues.F) return text;
			else return Translate(langue, text, text, text);
		}
		internal static string Translate(ApiLangues langue, string text1, string text2, string defaultText)
		{
			if (langue == ApiLangues.D)
			{
				if (defaultText == "") return "";
				if (defaultText == "Champ(s) non trouvé(s) : ") return "Feld(er) nicht gefunden : ";
			}
			return Api.Iif_langue(langue, defaultText, text1, text2, defaultText);
		}
	}
}
