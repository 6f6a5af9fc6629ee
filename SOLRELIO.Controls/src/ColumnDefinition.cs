namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    [Serializable]
    public class ColumnDefinition : ConfigurationElement
    {
        #region Constructors
        public ColumnDefinition() : base() { this.Width = 800; }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or Sets the Column width
        /// </summary>
        /// <Example>
        /// width="50"
        /// </Example>
        [ConfigXMLField("width")]
        public int Width { get; set; }        
        #endregion
    }
}
