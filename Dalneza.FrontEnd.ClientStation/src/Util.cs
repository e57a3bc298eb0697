using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Threading;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Helpers shared by the shell and the modules: exception classes, URL query parts, plug-in
    /// assemblies, sounds, versions.
    /// </summary>
    public static class Util
    {
        #region Exceptions

        /// <summary>
        /// True for an exception after which the process cannot go on (see <see cref="ExceptionHelper"/>).
        /// </summary>
        public static bool IsFatalException(Exception ex)
        {
            return ExceptionHelper.IsFatalException(ex);
        }

        /// <summary>
        /// True for a fatal exception or one that shows the runtime itself is broken; such exceptions
        /// are rethrown rather than handled.
        /// </summary>
        public static bool IsCriticalException(this Exception ex)
        {
            return ExceptionHelper.IsCriticalException(ex);
        }

        #endregion

        #region URLs

        /// <summary>
        /// The query of <paramref name="url"/> (after '?'), or empty when it has none.
        /// </summary>
        public static string GetUrlQueryPart(string url)
        {
            int index = url == null ? -1 : url.IndexOf('?');
            return index < 0 ? string.Empty : url.Substring(index + 1);
        }

        /// <summary>
        /// Removes the query from <paramref name="url"/> and returns it (empty when there is none).
        /// </summary>
        public static string RemoveUrlQueryPart(ref string url)
        {
            string query = GetUrlQueryPart(url);
            int index = url == null ? -1 : url.IndexOf('?');
            if (index >= 0)
                url = url.Substring(0, index);
            return query;
        }

        public static bool HasUrlParameter(string query, string name)
        {
            return ModuleParameterHelper.GetUrlQueryParameters(query ?? string.Empty).ContainsKey(name);
        }

        /// <summary>
        /// Sets the query parameter <paramref name="name"/> of <paramref name="url"/> to
        /// <paramref name="value"/>, replacing a parameter of that name already present.
        /// </summary>
        public static void AddUrlParameter(ref string url, string name, object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            string query = RemoveUrlQueryPart(ref url);
            var pairs = query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(pair => !string.Equals(pair.Split('=')[0], name, StringComparison.OrdinalIgnoreCase))
                .ToList();
            pairs.Add(name + "=" + Uri.EscapeDataString(text));
            url = url + "?" + string.Join("&", pairs);
        }

        /// <summary>
        /// Appends the query <paramref name="parameters"/> ("a=1&amp;b=2") to <paramref name="url"/>.
        /// </summary>
        public static void AddUrlParameters(ref string url, string parameters)
        {
            if (string.IsNullOrEmpty(parameters))
                return;
            url += (url.IndexOf('?') < 0 ? "?" : "&") + parameters.TrimStart('?', '&');
        }

        /// <summary>
        /// Appends <paramref name="path"/> to the path of <paramref name="url"/>, keeping its query.
        /// </summary>
        public static string AddUrlPath(string url, string path)
        {
            string query = RemoveUrlQueryPart(ref url);
            url = HttpHelper.AddToUrlPath(url, path);
            return query.Length == 0 ? url : url + "?" + query;
        }

        /// <summary>
        /// Decodes a query parameter value ('+' stands for a space).
        /// </summary>
        public static string ParameterDecode(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }

        #endregion

        #region Collections

        /// <summary>
        /// The value every item has, or <paramref name="defaultValue"/> when there are no items or
        /// they differ.
        /// </summary>
        public static TValue GetCommonValueOrDefault<T, TValue>(this IEnumerable<T> items, Func<T, TValue> selector, TValue defaultValue)
        {
            var values = items.Select(selector).Distinct().Take(2).ToList();
            return values.Count == 1 ? values[0] : defaultValue;
        }

        /// <summary>
        /// Removes the later copies of items that occur more than once, keeping the order.
        /// </summary>
        public static void RemoveDuplicates<T>(IList<T> items)
        {
            var seen = new HashSet<T>();
            for (int i = 0; i < items.Count; i++)
            {
                if (!seen.Add(items[i]))
                    items.RemoveAt(i--);
            }
        }

        /// <summary>
        /// A copy of <paramref name="items"/>, so that the collection may change during the loop.
        /// </summary>
        public static IEnumerable Enumerate(IEnumerable items)
        {
            return new ArrayList(items.Cast<object>().ToList());
        }

        /// <summary>
        /// A copy of what <paramref name="items"/> has still to give (the docking manager hands out
        /// its controls as an enumerator), so that the collection may change during the loop.
        /// </summary>
        public static IEnumerable Enumerate(IEnumerator items)
        {
            var copy = new ArrayList();
            while (items.MoveNext())
            {
                copy.Add(items.Current);
            }
            return copy;
        }

        #endregion

        #region Prices

        /// <summary>
        /// The side of the market a buy (the ask) or a sell (the bid) trades on.
        /// </summary>
        public static MarketSide MarketSideFromBuySell(BuySellType buySell)
        {
            switch (buySell)
            {
                case BuySellType.Buy:
                    return MarketSide.Ask;
                case BuySellType.Sell:
                    return MarketSide.Bid;
                default:
                    return MarketSide.None;
            }
        }

        /// <summary>
        /// The smallest step a price with <paramref name="decimals"/> decimals shows; the deci-pip
        /// formats show one decimal more.
        /// </summary>
        public static double CalcMinimumIncrement(int decimals, PriceFormatFlags flags)
        {
            const PriceFormatFlags deciPips = PriceFormatFlags.DeciPipsDigit | PriceFormatFlags.DeciPipsFraction | PriceFormatFlags.AllowDeciPips;
            if ((flags & deciPips) != 0)
                decimals++;
            return Math.Pow(10, -decimals);
        }

        #endregion

        #region Application

        /// <summary>
        /// Loads the module assembly <paramref name="fileName"/> from the application folder (or the
        /// full path given).
        /// </summary>
        public static Assembly LoadPluginAssembly(string fileName, bool throwOnError)
        {
            string path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            try
            {
                return Assembly.LoadFrom(path);
            }
            catch (Exception ex)
            {
                if (throwOnError || IsCriticalException(ex))
                    throw;
                ClientStation.Log.Error("Util.LoadPluginAssembly() - cannot load '" + path + "'", ex);
                return null;
            }
        }

        /// <summary>
        /// The file version of the application.
        /// </summary>
        public static string GetVersionInfo()
        {
            var assembly = Assembly.GetEntryAssembly() ?? typeof(Util).Assembly;
            return FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion ?? assembly.GetName().Version.ToString();
        }

        public static bool Is64BitProcess
        {
            get { return Environment.Is64BitProcess; }
        }

        public static string GetProcessBitInfo()
        {
            return Environment.Is64BitProcess ? ClientStation.Strings.Process64Bit : ClientStation.Strings.Process32Bit;
        }

        /// <summary>
        /// Makes <paramref name="cultureName"/> the culture of the application; false when there is no
        /// such culture.
        /// </summary>
        public static bool SetLocale(string cultureName)
        {
            try
            {
                var culture = new CultureInfo(cultureName);
                Thread.CurrentThread.CurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentCulture = culture;
                return true;
            }
            catch (CultureNotFoundException ex)
            {
                ClientStation.Log.Warn("Util.SetLocale() - unknown culture '" + cultureName + "'", ex);
                return false;
            }
        }

        public static void CopyStream(Stream destination, Stream source)
        {
            source.CopyTo(destination);
        }

        /// <summary>
        /// Plays the sound file <paramref name="soundPath"/>, or else the system sound
        /// <paramref name="sound"/>.
        /// </summary>
        public static void PlaySound(string soundPath, BuiltInOrSystemSound sound)
        {
            if (!string.IsNullOrEmpty(soundPath) && File.Exists(soundPath))
            {
                using (var player = new SoundPlayer(soundPath))
                {
                    player.Play();
                }
                return;
            }

            switch (sound)
            {
                case BuiltInOrSystemSound.Asterisk:
                    SystemSounds.Asterisk.Play();
                    break;
                case BuiltInOrSystemSound.Beep:
                    SystemSounds.Beep.Play();
                    break;
                case BuiltInOrSystemSound.Exclamation:
                    SystemSounds.Exclamation.Play();
                    break;
                case BuiltInOrSystemSound.CriticalStop:
                    SystemSounds.Hand.Play();
                    break;
                case BuiltInOrSystemSound.Question:
                    SystemSounds.Question.Play();
                    break;
            }
        }

        /// <summary>
        /// Plays the system sound of a message of the kind <paramref name="type"/>.
        /// </summary>
        public static void MessageBeep(MessageBeepType type)
        {
            switch (type)
            {
                case MessageBeepType.Error:
                    SystemSounds.Hand.Play();
                    break;
                case MessageBeepType.Question:
                    SystemSounds.Question.Play();
                    break;
                case MessageBeepType.Warning:
                    SystemSounds.Exclamation.Play();
                    break;
                case MessageBeepType.Information:
                    SystemSounds.Asterisk.Play();
                    break;
                default:
                    SystemSounds.Beep.Play();
                    break;
            }
        }

        #endregion
    }
}
