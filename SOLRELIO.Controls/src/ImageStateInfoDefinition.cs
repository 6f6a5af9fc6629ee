/*
 * Settings for a control that shows an image with text, with defaults for margin, font weight and
 * the hyperlink flag.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;


namespace SOLRELIO.Controls
{
    [Serializable]
    public class ImageStateInfoDefinition : ControlDefinition
    {
        #region FIELDS
        private string _Margin = string.Empty;
        /// <summary>
        /// Reads back as "Bold" until fontWeight is configured.
        /// </summary>
        private string _FontWeight = "Bold";
        /// <summary>
        /// Explicitly false, so hyperlink behaviour has to be switched on in configuration.
        /// </summary>
        private bool _IsHyperlink = false;

        #endregion

        #region PROPERTIES
        [ConfigXMLField("imageSource")]
        public string ImageSource { get; set; }

        [ConfigXMLField("description")]
        public string Description { get; set; }

        [ConfigXMLField("margin")]
        public string Margin
        {
            get
            {
                // Null and empty both fall back to the default, so setting margin to "" makes it
                // read "5,0,3,0", while a configured "2,2,2,2" is returned as stored.
                if (string.IsNullOrEmpty(_Margin))
                {
                    return "5,0,3,0";
                }
                else
                {
                    return _Margin;
                }
            }
            set { _Margin = value; }
        }

        [ConfigXMLField("fontWeight")]
        public string dFontWeight
        {
            get { return _FontWeight; }
            set { _FontWeight = value; }
        }

        [ConfigXMLField("isHyperlink")]
        public bool IsHyperlink
        {
            get { return _IsHyperlink; }
            set { _IsHyperlink = value; }
        }
        #endregion
    }
}
