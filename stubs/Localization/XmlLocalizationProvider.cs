// Stand-in for the outside localization library's XmlLocalizationProvider (namespace Localization):
// string tables read from XML files, one language per file, with a default language to fall back on.
// A table file is any *.xml file in the folder given to LoadLanguages (or its Localization subfolder) of
// the form <Localization culture="en-US"><String key="Common.MsgNotConfigured">text</String>...</Localization>;
// other XML files are skipped. None ship with the program, so every key translates to itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Localization
{
    public class XmlLocalizationProvider
    {
        private const string RootElementName = "Localization";
        private const string StringElementName = "String";

        private readonly object syncObj = new object();
        private readonly Dictionary<string, Dictionary<string, string>> tables =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private readonly CultureInfo defaultLanguage;
        private CultureInfo currentLanguage;

        public XmlLocalizationProvider(CultureInfo defaultLanguage)
        {
            this.defaultLanguage = defaultLanguage ?? CultureInfo.InvariantCulture;
            currentLanguage = this.defaultLanguage;
        }

        /// <summary>
        /// Setting null goes back to the default language.
        /// </summary>
        public CultureInfo CurrentLanguage
        {
            get { lock (syncObj) return currentLanguage; }
            set { lock (syncObj) currentLanguage = value ?? defaultLanguage; }
        }

        /// <summary>
        /// Reads every table file in the folder; a later file for the same language adds to and overrides
        /// the earlier keys. A missing folder loads nothing.
        /// </summary>
        public void LoadLanguages(string directory)
        {
            foreach (var folder in new[] { directory, Path.Combine(directory ?? string.Empty, RootElementName) })
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                {
                    continue;
                }

                foreach (var file in Directory.GetFiles(folder, "*.xml"))
                {
                    LoadFile(file);
                }
            }
        }

        /// <summary>
        /// The key's text in the current language, else in the default language, else null.
        /// </summary>
        public string Translate(string key)
        {
            lock (syncObj)
            {
                return Find(currentLanguage, key) ?? Find(defaultLanguage, key);
            }
        }

        private string Find(CultureInfo language, string key)
        {
            Dictionary<string, string> table;
            string text;
            if (language != null && tables.TryGetValue(language.Name, out table) && table.TryGetValue(key, out text))
            {
                return text;
            }

            // A table for the neutral language ("en") serves its specific cultures ("en-US").
            if (language != null && !language.IsNeutralCulture && language.Parent != null && !string.IsNullOrEmpty(language.Parent.Name)
                && tables.TryGetValue(language.Parent.Name, out table) && table.TryGetValue(key, out text))
            {
                return text;
            }

            return null;
        }

        private void LoadFile(string file)
        {
            XElement root;
            try
            {
                root = XDocument.Load(file).Root;
            }
            catch (Exception)
            {
                return;
            }

            if (root == null || root.Name.LocalName != RootElementName || root.Attribute("culture") == null)
            {
                return;
            }

            string culture = root.Attribute("culture").Value;
            lock (syncObj)
            {
                Dictionary<string, string> table;
                if (!tables.TryGetValue(culture, out table))
                {
                    table = new Dictionary<string, string>(StringComparer.Ordinal);
                    tables[culture] = table;
                }

                foreach (var element in root.Elements(StringElementName))
                {
                    var key = element.Attribute("key");
                    if (key != null)
                    {
                        table[key.Value] = element.Value;
                    }
                }
            }
        }
    }
}
