using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Serialization;
using SOLRELIO.Util;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// <see cref="ConfigXmlReader"/> object used to parse the FDA configuration files.
    /// </summary>
    public class ConfigXmlReader : XmlTextReader,IDisposable
    {
        #region Getter/Setter

        /// <summary>
        /// FDA Configuration File 
        /// </summary>
        public string Filename
        {
            get
            {
                return _Filename;
            }
        }

        /// <summary>
        /// Line number setter getter.
        /// </summary>
        public new int LineNumber
        {
            get
            {
                if (_LineNumberIsConstant)
                {
                    return _LineOffset;
                }
                else
                {
                    if (_LineOffset > 0)
                    {
                        return base.LineNumber + (_LineOffset - 1);
                    }
                    else
                    {
                        return base.LineNumber;
                    }
                }
            }
        }

        /// <summary>
        /// FDA Configuration File Content
        /// </summary>
        internal string RawXml
        {
            get
            {
                return _RawXml;
            }
        }

        #endregion

        #region Constructor.

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rawXml"><see cref="String"/> containing the FDA Configuration Information.</param>
        /// <param name="filename"><see cref="String"/> object containing the FDA FileName information</param>
        /// <param name="lineOffset"><see cref="int"/> lineoffset</param>
        /// <param name="logger"><seealso cref="ILogger"/> object.</param>
        public ConfigXmlReader(string rawXml, string filename, int lineOffset,  ILogger logger) :
            this(rawXml, filename, lineOffset, false, logger)
        {
           
        }

        #endregion Constructor.

        #region Private Data Members.

        /// <summary>
        ///  FDA FileName information.
        /// </summary>
        private string _Filename = string.Empty;

        /// <summary>
        /// <see cref="String"/> containing the FDA Configuration Information.
        /// </summary>
        private string _RawXml = string.Empty;

        #endregion Private Data Members.

        #region Protected Members

        /// <summary>
        /// Logger object pointer.
        /// </summary>
        protected ILogger _Log = null;

        #endregion Protected Members

        #region Constructor / Destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rawXml"><see cref="String"/> containing the FDA Configuration Information.</param>
        /// <param name="filename"><see cref="String"/> object containing the FDA FileName information</param>
        /// <param name="lineOffset"><see cref="int"/> lineoffset</param>
        public ConfigXmlReader(string rawXml, string filename, int lineOffset, 
            bool lineNumberIsConstant, ILogger logger)
            : base(new StringReader(rawXml))
        {
            _Log = logger;
            _RawXml      = rawXml;
            _Filename    = filename;
            _LineOffset = lineOffset;
            _LineNumberIsConstant = lineNumberIsConstant;
        }

        #endregion Constructor / Destructor

        #region Logic

        /// <summary>
        /// Retrieves the Inner Xml of the current <see cref="XmlNode"/> and creates a XmlReader object.
        /// </summary>
        /// <returns><seealso cref="ConfigXmlReader"/> object.</returns>
        public ConfigXmlReader GetInnerXmlConfigReader()
        {
            int lineNumber = this.LineNumber;
            string rawXml = this.ReadOuterXml();
            if (rawXml == string.Empty)
            {
                _Log.Error(string.Format("ConfigXmlReader::GetInnerXmlConfigReader: Failed to load the inner xml, file name {0}", _Filename) , LogType.Application);
                return null;
            }

            ConfigXmlReader readerObj = new ConfigXmlReader(rawXml, _Filename, lineNumber, _Log);
            rawXml = null;
            return readerObj;
        }

        #endregion Logic

        #region Private Data

        /// <summary>
        /// Line Offset
        /// </summary>
        private int _LineOffset = 0;     

        /// <summary>
        /// LineNumberIsConstant
        /// </summary>
        private bool _LineNumberIsConstant = false;

        #endregion Private Data
        #region IDisposable

        /// <summary>
        /// Provides explicit instance resource cleanup processing.
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Provides explicit instance resource cleanup processing.
        /// </summary>
        /// <param name="disposing">true to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _RawXml = null;
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
