using System.Globalization;
using System.Text.RegularExpressions;

namespace UgcCore.Utils
{
    /// <summary>
    /// Character rules for user names, passwords and other typed names.
    /// </summary>
    public static class AccountUtil
    {
        /// <summary>
        /// Letters, digits and underscores only; empty text fails. An e-mail address fails on '@'
        /// and '.'.
        /// </summary>
        private const string userNamePattern = "^[a-zA-Z0-9_]+$";

        /// <summary>
        /// A character above 127 counts 2, any other 1: "ab中" gives 4.
        /// </summary>
        public static int GetStringLength(string text)
        {
            int length = 0;
            for (int i = 0; i < text.Length; i++)
            {
                length += text[i] > 127 ? 2 : 1;
            }

            return length;
        }

        /// <summary>
        /// Emoji and other symbol pictures: either half of a surrogate pair, or a character of the
        /// "other symbol" category such as '☺'.
        /// </summary>
        public static bool IsForbiddenChar(char c)
        {
            return char.IsSurrogate(c) || CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.OtherSymbol;
        }

        public static bool IsUserNameMatch(string text)
        {
            return Regex.IsMatch(text, userNamePattern);
        }
    }
}
