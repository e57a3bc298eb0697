namespace System
{
    public static class StringExtensions
    {
        /// <summary>
        /// Возвращает 1-ю строку текста (до \r\n или \n)
        /// </summary>
        public static string FirstLine(this string text)
        {
            if (text == null)
            {
                return "";
            }

            // "\r\n" is searched first, so a Windows break never leaves a trailing "\r" in the
            // result.
            int i = text.IndexOf("\r\n", StringComparison.Ordinal);
            if (i != -1)
            {
                return text.Substring(0, i);
            }

            i = text.IndexOf("\n", StringComparison.Ordinal);
            if (i != -1)
            {
                return text.Substring(0, i);
            }

            return text;
        }

        /// <summary>
        /// Метод обеспечивает интеропериабельность со старыми сохраненными в файлы брошенными строками
        /// когда \r\n заменялось на \n
        /// метод позволяет ту же самую строку преобразовать в уже "правильный" вариант с \r\n
        /// исправление делается один раз (вместе со старым кодом, в котором в файле заменялись \r\n на \n)
        /// </summary>
        public static string FixBrokenLineBreaks(this string text)
        {
            // The order matters. Existing Environment.NewLine is first collapsed to "\r" so it
            // isn't doubled, then "\n" becomes "\r", and every "\r" becomes NewLine. A lone "\r"
            // also becomes a break. With "\r\n" as NewLine, "a\nb\r\nc" gives "a\r\nb\r\nc".
            return (text ?? "").Replace(Environment.NewLine, "\r").Replace("\n", "\r").Replace("\r", Environment.NewLine);
        }
    }
}
