using System;
using SOLRELIO.Util;
namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Represents an xml element
    /// </summary>
    public abstract class Section : ConfigurationElement
    {
        #region Declaration

        [NonSerialized()]
        protected IConfiguration _Configuration = null;

        [NonSerialized()]
        protected ILogger _Log = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Initialize a instance of <seealso cref="Section"/> class.
        /// </summary>
        public Section(string name, IConfiguration configuration, ILogger logger)
            : base(name)
        {
            this._Log = logger;
            this._Configuration = configuration;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Provides the initialize section API;
        /// </summary>
        public abstract void Process(ConfigXmlReader reader);
        #endregion
    }
}
