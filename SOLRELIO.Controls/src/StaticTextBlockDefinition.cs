/*
 * Control definition for text display settings: font weight, font size, field width and text
 * wrapping. FontWeight starts as "Normal" and FontSize as 0.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    [Serializable]
    public class StaticTextBlockDefinition : SOLRELIO.Common.ControlDefinition
    {
        #region Constructors
        public StaticTextBlockDefinition() : base() { this._FontWeight = "Normal"; }        
        #endregion

        #region Properties

        private string _FontWeight;

        [ConfigXMLField("fontWeight")]
        public string FontWeight
        {
            get { return _FontWeight; }
            set { _FontWeight = value; }
        }

        private int _FontSize;

        [ConfigXMLField("fontSize")]
        public int FontSize
        {
            get { return _FontSize; }
            set { _FontSize = value; }
        }

        private string _FieldWidth;

        [ConfigXMLField("fieldWidth")]
        public string FieldWidth
        {
            get 
            {
                // Null and empty both count as unset, so the getter reports "600" until a
                // non-empty value is stored. For example, setting "" still reads back "600", while
                // setting "250" reads back "250".
                if (string.IsNullOrEmpty(_FieldWidth))
                {
                    return "600";
                }
                
                return _FieldWidth;
            }
            set { _FieldWidth = value; }
        }

        [ConfigXMLField("textWrapping")]
        public string TextWrapping { get; set; }        
        #endregion

    }
}
