/*
 * Control definition that adds an image source, image and radio button margins, and an
 * isScreenItem flag. The flag starts false and the strings start null.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    /// <summary>
    /// Defines the behavior of a widget associated with RadioButton
    /// </summary>
    [Serializable]
    public class RadioButtonDefinition : SOLRELIO.Common.ControlDefinition
    {
        public RadioButtonDefinition() : base() {} 
        private string _ImageSource;

        [ConfigXMLField("imageSource")]
        public string ImageSource
        {
            get { return _ImageSource; }
            set { _ImageSource = value; }
        }

        /// <summary>
        /// Margins are raw strings; this class does not parse them or check their format.
        /// </summary>
        [ConfigXMLField("imageMargin")]
        public string ImageMargin { get; set; }

        [ConfigXMLField("radiobuttonMargin")]
        public string RadiobuttonMargin { get; set; }

        private bool _IsScreenItem;

        [ConfigXMLField("isScreenItem")]
        public bool IsScreenItem
        {
            get { return _IsScreenItem; }
            set { _IsScreenItem = value; }
        }
    }
}
