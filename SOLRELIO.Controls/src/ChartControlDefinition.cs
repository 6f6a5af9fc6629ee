/*
 * Chart control settings: a window length in minutes, a colour and limit values kept as unparsed
 * strings.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;


namespace SOLRELIO.Controls
{
    [Serializable]
    public class ChartControlDefinition : ControlDefinition
    {
        #region FIELDS
        /// <summary>
        /// Ten minutes unless minutesToShow is configured.
        /// </summary>
        private int _MinutesToShow = 10;

        #endregion


        #region PROPERTIES
        [ConfigXMLField("chartLimit")]
        public string ChartLimit { get; set; }

        [ConfigXMLField("minutesToShow")]
        public int MinutesToShow
        {
            get { return _MinutesToShow; }
            set { _MinutesToShow = value; }
        }

        [ConfigXMLField("lowerLimit")]
        public string LowerLimit { get; set; }

        [ConfigXMLField("upperLimit")]
        public string UpperLimit { get; set; }

        [ConfigXMLField("color")]
        public string Color { get; set; }
        #endregion


        public ChartControlDefinition()
        {
            // Runs after the base constructor, so this fixed string replaces whatever BackColor
            // the base assigned.
            BackColor = "000000FF";
        }
    }
}
