/*
 * Validates card numbers with the mod 10 check digit, either plainly or with the check digit first
 * lowered by one.
 */
using System;
using System.Linq;

namespace MelraTec.Utilities
{
    static class LuhnCheck
    {
        /// <summary>
        /// Checks the luhn check sum on a PAN value
        /// </summary>
        /// <param name="code">The card PAN to check</param>
        /// <returns>True if the PAN passes the check</returns>
        public static bool LuhnCheckMod10(string code)
        {
            // This length check counts every character, but the sum below uses only digits. For
            // example, "18" reads from the right as 8 and 1×2, which sums to 10, so it passes.
            if (code.Length < 2)
                return false;
            return (code
            .Where(c => char.IsDigit(c))     // just digits
            .Reverse()                       // from the right
            .Select((c, i) => (c - '0') << (i & 1))
            //times 2 every second (odd positions from the right)
            .Select(n => n > 9 ? n - 9 : n)  // subtract 9 like "casting out" 9
            .Sum() % 10 == 0);
        }

        /// <summary>
        /// Check a pan with the Luhn check +1 algorythm: the check digit is decremented by one (0 becomes 9) before the mod 10 check.
        /// </summary>
        public static bool LuhnCheckMod10Plus1(string code)
        {
            string checkDigit;
            string panWithoutCheck;

            // Any non-digit gives false here, unlike LuhnCheckMod10, which skips non-digits.
            foreach (char c in code)
                if (!char.IsDigit(c))
                    return false;

            if (code.Length == 0)
                return false;
            checkDigit = code.Substring(code.Length - 1);
            panWithoutCheck = code.Substring(0, code.Length - 1);

            // For example, "19" becomes "18", which passes the plain check.
            panWithoutCheck += (checkDigit != "0") ? (int.Parse(checkDigit) - 1).ToString() : "9";

            return LuhnCheckMod10(panWithoutCheck);
        }
    }
}
