namespace SOLRELIO.Configuration
{
    using System;
    using SOLRELIO.Util;

    /// <summary>
    /// Configuration Type Definition for "Command" that added to the XML
    /// </summary>
    [Serializable()]
    public class CommandDefinition : ConfigurationElement
    {
        #region Member Variables

        /// <summary>
        /// command handler access as a string
        /// </summary>
        private string _Access;

        #endregion Member Variables



        /// <summary>
        /// command handler access as a string
        /// </summary>
        [ConfigXMLField("access")]
        public string Access
        {
            get { return _Access; }
            set { _Access = value; }
        }
    }
}
