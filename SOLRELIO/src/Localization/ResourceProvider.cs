/*
 * Supplies localized UI strings loaded from a per-culture XML file in the package. Setting
 * LanguageChange raises LanguageChanged. Its built-in handler clears the string map and loads the
 * new culture's file, falling back to culture 1033 when that file cannot be loaded. Load reads
 * every Text element under textSection and keys it by its ID attribute. The text is turned into
 * plain lines with bullets by HtmlTidy, ToFormattedText and the replace map. GetString returns the
 * stored text, or the lookup key itself when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Windows;
using System.Runtime.InteropServices;
using System.Runtime;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.Localization
{
    public class ResourceProvider : IResourceProvider, IDisposable
    {
        /// <summary>
        /// Two spaces placed after the bullet that replaces each list item tag.
        /// </summary>
        private const string SPACE = "  ";

        protected string _ResourceFile;

        /// <summary>
        /// contains resource strings
        /// </summary>
        private Dictionary<string, string> _StringMap;

        /// <summary>
        /// used to replace HTML/XML strings
        /// </summary>
        private Dictionary<string, string> _ReplaceMap;

        private IDPIPackage _Package;

        protected ILogger _Log;

        private LanguageChangedDelegate _LanguageChanged;

        /// <summary>
        /// LanguageChange
        /// </summary>
        /// 
        protected string _LanguageChange = string.Empty;

        protected string _CurrentCulture = string.Empty;

        /// <summary>
        /// Setting the value raises LanguageChanged each time, even for the same culture, which
        /// reloads the strings.
        /// </summary>
        public string LanguageChange
        {
            get { return _LanguageChange; }
            set { _LanguageChange = value; OnLanguageChanged(value); }
        }

        /// <summary>
        /// LanguageChanged event
        /// </summary>
        public event LanguageChangedDelegate LanguageChanged
        {
            add
            {
                _LanguageChanged += value;
            }
            remove
            {
                _LanguageChanged -= value;
            }
        }

        public void OnLanguageChanged(string culture)
        {
            if (_LanguageChanged != null)
            {
                _LanguageChanged(culture);
            }
        }

        public ResourceProvider(ILogger logger, IDPIPackage dpiPackage)
        {
            _Package = dpiPackage;

            _Log = logger;

            _StringMap = new Dictionary<string, string>();

            _ReplaceMap = new Dictionary<string, string>();

            // Subscribing its own handler is what ties a culture change to a reload; Dispose
            // removes it again.
            LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);

            // Paragraph and list tags are removed, and list items become a bullet plus two spaces.
            // Upper- and lower-case spellings are both listed because Replace is case-sensitive.
            _ReplaceMap["<P>"] = string.Empty;
            _ReplaceMap["<p>"] = string.Empty;
            _ReplaceMap["</P>"] = string.Empty;
            _ReplaceMap["</p>"] = string.Empty;
            _ReplaceMap["<ul>"] = string.Empty;
            _ReplaceMap["<UL>"] = string.Empty;
            _ReplaceMap["</ul>"] = string.Empty;
            _ReplaceMap["</UL>"] = string.Empty;
            _ReplaceMap["<ol>"] = string.Empty;
            _ReplaceMap["<OL>"] = string.Empty;
            _ReplaceMap["</ol>"] = string.Empty;
            _ReplaceMap["</OL>"] = string.Empty;
            _ReplaceMap["<li>"] = "•" + SPACE;
            _ReplaceMap["<LI>"] = "•" + SPACE;
            _ReplaceMap["</li>"] = string.Empty;
            _ReplaceMap["</LI>"] = string.Empty;
        }

        /// <summary>
        /// Clears first so strings from the previous culture do not survive, since Load keeps the
        /// first text seen for a key.
        /// </summary>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            _StringMap.Clear();

            this.SetCurrentUICulture(culture);
        }


        #region IResourceProvider Members

        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <param name="lookupString">The lookup string.</param>
        /// <returns></returns>
        public string GetString(string lookupString)
        {
            // A missing key does not throw: empty input gives an empty string, and after Dispose,
            // when the map is null, the key comes back as given.
            if (string.IsNullOrEmpty(lookupString))	return string.Empty;

            if (_StringMap == null) return lookupString;

            lookupString = lookupString.Trim();

            // Any key containing "dnt_" is returned trimmed, with no lookup and no logged error.
            if (lookupString.Contains("dnt_")) return lookupString;

            if (_StringMap.ContainsKey(lookupString))
            {
                return _StringMap[lookupString];
            }
            else
            {
                _Log.Error("Localized string not found for label : " + lookupString, SOLRELIO.Util.LogType.Application);
                return lookupString;
            }
        }

        /// <summary>
        /// Sets the current UI culture.
        /// </summary>
        /// <param name="culture">The culture.</param>
        public void SetCurrentUICulture(string culture)
        {
            LoadResourceFile(culture);
        }

        /// <summary>
        /// For culture "1031" this loads "_1031.Application.lang"; if that fails it tries
        /// "_1033.Application.lang", and an empty culture changes nothing. Called directly rather
        /// than through LanguageChange, the map is not cleared, so keys already loaded keep their
        /// earlier text.
        /// </summary>
        private void LoadResourceFile(string culture)
        {
            if (!String.IsNullOrEmpty(culture))
            {
                _CurrentCulture = culture;
                _ResourceFile = string.Format("_{0}.Application.lang", culture);

                if (!Load(_ResourceFile))
                {
                    //set default language
                    _CurrentCulture = "1033";
                    _ResourceFile = string.Format("_{0}.Application.lang", _CurrentCulture);
                    Load(_ResourceFile);
                }
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                // A new delegate for the same method and instance compares equal, so this removes
                // the handler added in the constructor.
                LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);

                if (_StringMap != null)
                {
                    _StringMap.Clear();
                    _StringMap = null;
                }
                if (_ReplaceMap != null)
                {
                    _ReplaceMap.Clear();
                    _ReplaceMap = null;
                }

                if (_Package != null)
                    _Package = null;
            }

            // Outside the if, so a forced collection runs on every call whatever the argument.
            GC.Collect();
        }
        #endregion



        /// <summary>
        /// Improves the html strings for better readability by tidying up <LI>, <UL> and <OL> tags
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string HtmlTidy(string text)
        {
            // Upper-case tags are folded to lower case and ordered lists to <ul>, so ordered lists
            // also end up with bullets rather than numbers.
            text = text.Replace("<UL>", "<ul>");
            text = text.Replace("</UL>", "</ul>");
            text = text.Replace("<OL>", "<ul>");
            text = text.Replace("</OL>", "</ul>");
            text = text.Replace("<LI>", "<li>");
            text = text.Replace("</LI>", "</li>");

            //add newline for <ul> and </ul>
            text = text.Replace("<ul>", "\r\n<ul>");
            text = text.Replace("</ul>", "</ul>\r\n");
            text = text.Replace("<li>", "\r\n<li>");
            text = text.Replace("</li>", "</li>\r\n");

            //remove spaces 
            List<string> strTemp = new List<string>();
            // With each list tag on its own line, dropping blank lines turns
            // "<ul><li>A</li><li>B</li></ul>" into the four lines <ul>, <li>A</li>, <li>B</li> and
            // </ul>.
            if (!string.IsNullOrEmpty(text))
            {
                StringReader srHTML = new StringReader(text);
                string strLine = null;

                while ((strLine = srHTML.ReadLine()) != null)
                {
                    strLine = strLine.Trim();
                    if (!string.IsNullOrEmpty(strLine))
                        strTemp.Add(strLine);
                }
            }

            string[] arrString = strTemp.ToArray();
            // The <br/> variants below become line breaks only after blank lines were dropped, so
            // consecutive breaks still leave empty lines.
            text = string.Join("\r\n", arrString);

            //get rid of 
            text = text.Replace("<br/>", "\r\n");
            text = text.Replace("<BR/>", "\r\n");
            text = text.Replace("<br />", "\r\n");
            text = text.Replace("<BR />", "\r\n");

            return text;
        }

        /// <summary>
        /// Continuing the HtmlTidy example, trimming each line and applying the replace map gives
        /// "\r\n•  A\r\n•  B\r\n", and the final Trim leaves "•  A\r\n•  B".
        /// </summary>
        private string ToFormattedText(string text)
        {
            text = text.Trim();

            text = HtmlTidy(text);


            StringReader sr = new StringReader(text);
            string strLine = null;
            string strTemp = string.Empty;

            while ((strLine = sr.ReadLine()) != null)
            {
                if (strTemp != string.Empty)
                {
                    strTemp += "\r\n";
                }
                strTemp += strLine.Trim();

            }

            text = strTemp;

            foreach (KeyValuePair<string, string> pair in _ReplaceMap)
            {
                if (text.Contains(pair.Key))
                {
                    text = text.Replace(pair.Key, pair.Value);
                }
            }


            text = text.Trim();

            return text;
        }

        /// <summary>
        /// Adds to the existing string map rather than replacing it, and returns true once the
        /// document parses, even if it holds no Text elements. A missing stream or unreadable XML
        /// logs an error and returns false with the map unchanged.
        /// </summary>
        public bool Load(string resourceFile)
        {
            bool ret = false;
            using (Stream stream = _Package.GetFileStream(resourceFile))
            {
                if (stream == null)
                {
                    _Log.Error(string.Format("ResourceProvider::Load:Failed load {0} Language xml. Stream is Null", resourceFile), SOLRELIO.Util.LogType.Application);
                    return ret;
                }

                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                doc.XmlResolver = null;
                XPathNodeIterator ni = null;
                XPathNavigator nav = null;

                try
                {
                    doc.Load(stream);
                    nav = doc.CreateNavigator();
                    XPathExpression xp = nav.Compile("/configuration/textSection/Text");
                    ni = nav.Select(xp);
                }
                catch (Exception ex)
                {
                    _Log.Error(string.Format("ResourceProvider::Load:Failed load {0} Language xml. Exception details \n {1}  ", resourceFile, ex.Message), SOLRELIO.Util.LogType.Application);
                    return ret;
                }

                if (ni != null)
                {
                    while (ni.MoveNext())
                    {
                        // GetAttribute returns an empty string when ID is absent, so such entries
                        // are stored under the empty key. A repeated ID keeps its first text and
                        // logs a warning.
                        string key = ni.Current.GetAttribute("ID", String.Empty);
                        if (!_StringMap.ContainsKey(key))
                        {
                            _StringMap.Add(key, ToFormattedText(ni.Current.Value));
                        }
                        else
                        {
                            _Log.Warning(String.Format("ResourceProvider::Load: Localization string for the key {0} is already exist", key), SOLRELIO.Util.LogType.Application);
                        }
                    }
                }

                doc = null;
                nav = null;

                GC.Collect();
    
                ret = true;
            }

            return ret;

        }

    }
}
