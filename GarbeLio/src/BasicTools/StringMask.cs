namespace GaltaNorBasicTools.Domain.Security
{
    public static class StringMask
    {
        private const int visibleEnd = 4;

        /// <summary>
        /// Hides all but the first and last four characters with '*': "1234567890" becomes
        /// "1234**7890". A text of eight characters or fewer is hidden whole; null stays null.
        /// </summary>
        public static string MaskString(string text)
        {
            if (text == null)
            {
                return null;
            }
            if (text.Length <= 2 * visibleEnd)
            {
                return new string('*', text.Length);
            }
            return text.Substring(0, visibleEnd) + new string('*', text.Length - 2 * visibleEnd) + text.Substring(text.Length - visibleEnd);
        }
    }
}
