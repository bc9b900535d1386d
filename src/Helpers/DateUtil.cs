using System;
using System.Globalization;
using System.Linq;

namespace GalneRio.Helpers
{
    /// <summary>
    /// Race times are DateTime values of which only minutes, seconds and hundredths count;
    /// 00:00.00 means no time.
    /// </summary>
    public static class DateUtil
    {
        /// <summary>
        /// "mm:ss.ff", as saved in the event file and shown in the time box.
        /// </summary>
        public static string FormatTime(DateTime time)
        {
            return time.ToString("mm:ss.ff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "mm:ss,ff", as written in the sheets.
        /// </summary>
        public static string FormatTimeForExcel(DateTime time)
        {
            return time.ToString("mm:ss','ff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// mm'ss"ff, the federation web service's form.
        /// </summary>
        public static string FormatTimeForWSIService(DateTime time)
        {
            return time.ToString("mm\\'ss\\\"ff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the masked time box "mm:ss.ff". It runs on every keystroke, so a blank or half
        /// typed position counts as 0 and nothing throws.
        /// </summary>
        public static DateTime ParseMaskedStringToTime(string text)
        {
            return ParseParts((text ?? "").Replace(' ', '0').Replace('_', '0'), ':', '.', ',');
        }

        /// <summary>
        /// Reads the web service's mm'ss"ff, e.g. 05'00"00.
        /// </summary>
        public static DateTime ParseStringToTimeWithSpecialCharacter(string text)
        {
            return ParseParts(text ?? "", '\'', '"');
        }

        /// <summary>
        /// Minutes, seconds and hundredths in that order; a missing part is 0.
        /// </summary>
        private static DateTime ParseParts(string text, params char[] separators)
        {
            string[] parts = text.Split(separators);
            string hundredths = parts.Length > 2 ? Digits(parts[2]).PadRight(2, '0').Substring(0, 2) : "0";
            return new DateTime()
                .AddMinutes(Number(parts[0]))
                .AddSeconds(parts.Length > 1 ? Number(parts[1]) : 0)
                .AddMilliseconds(Number(hundredths) * 10);
        }

        private static int Number(string text)
        {
            string digits = Digits(text);
            return digits.Length == 0 ? 0 : int.Parse(digits);
        }

        private static string Digits(string text)
        {
            return new string(text.Where(char.IsDigit).ToArray());
        }
    }
}
