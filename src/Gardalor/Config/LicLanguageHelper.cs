/*
 * Maps integer license language codes to cultures and back: 0 is the invariant culture, 1 is ru-RU
 * and 2 is en-US. Both directions fall back to the invariant side: an unknown code gives the
 * invariant culture, and an unknown culture gives 0.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Gardalor.Config
{
    public static class LicLanguageHelper
    {
        public static readonly CultureInfo MultiLanguage;
        private static readonly Dictionary<int, CultureInfo> Cultures;
        
        static LicLanguageHelper()
        {
            MultiLanguage = CultureInfo.InvariantCulture;
			Cultures = new Dictionary<int, CultureInfo>
			{
                { 0, CultureInfo.InvariantCulture },
				{ 1, CultureInfo.GetCultureInfo("ru-RU") },
				{ 2, CultureInfo.GetCultureInfo("en-US") },
			};
        }

        /// <summary>
        /// E.g. 2 gives en-US, while 7 or -1 gives the invariant culture.
        /// </summary>
        public static CultureInfo ToCultureInfo(int licValue)
        {
            if (!Cultures.ContainsKey(licValue))
                return CultureInfo.InvariantCulture;

            return Cultures[licValue];
        }

        public static int GetCultureInfoIndex(CultureInfo value)
        {
            // FirstOrDefault yields a default pair with a null Value when nothing matches, which
            // the null test turns into 0; e.g. fr-FR gives 0.
            var kv = Cultures.FirstOrDefault(x => Equals(x.Value, value));

            if (kv.Value == null)
                return 0;

            return kv.Key;
        }

        public static string CultureToString(CultureInfo culture)
        {
            // The invariant culture prints as MULTI, and any other culture as its upper-case
            // three-letter ISO code, e.g. ru-RU gives RUS; a null culture throws
            // NullReferenceException.
            if (culture.Equals(CultureInfo.InvariantCulture))
                return "MULTI";

            return culture.ThreeLetterISOLanguageName.ToUpperInvariant();
        }
    }
}
