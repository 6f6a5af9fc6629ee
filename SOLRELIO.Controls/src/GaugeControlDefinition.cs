/*
 * Configuration element for a gauge. It adds the gauge type, the scale limits and optimal range,
 * four radii, and a source and a color for each of six bands to the common control definition. The
 * bands are the low and high limit, fail and warm levels. The limits and range bounds are stored
 * as strings, so any conversion to numbers happens where they are read. The constructor sets
 * nothing beyond the base class.
 */
namespace SOLRELIO.Controls
{
    using SOLRELIO.Configuration;
    using System;

    [System.Serializable]
    public class GaugeControlDefinition : SOLRELIO.Common.ControlDefinition
    {
        [ConfigXMLField("guageType")]
        public string GuageType
        {
            get;
            set;
        }

        /// <summary>
        /// The lower and upper limits are plain strings. Nothing here checks that they are numeric
        /// or that lower is below upper.
        /// </summary>
        [ConfigXMLField("lowerLimit")]
        public string LowerLimit
        {
            get;
            set;
        }

        [ConfigXMLField("upperLimit")]
        public string UpperLimit
        {
            get;
            set;
        }

        /// <summary>
        /// Read from the optimalLow and optimalHigh attributes. As with the limits, this class
        /// enforces no order between the two.
        /// </summary>
        [ConfigXMLField("optimalLow")]
        public string OptimalRangeLow
        {
            get;
            set;
        }

        [ConfigXMLField("optimalHigh")]
        public string OptimalRangeHigh
        {
            get;
            set;
        }

        /// <summary>
        /// All four radii are integers that stay 0 when not configured.
        /// </summary>
        [ConfigXMLField("radius")]
        public int Radius
        {
            get;
            set;
        }

        [ConfigXMLField("scaleRadius")]
        public int ScaleRadius
        {
            get;
            set;
        }

        [ConfigXMLField("scaleLabelRadius")]
        public int ScaleLabelRadius
        {
            get;
            set;
        }

        [ConfigXMLField("rangeIndicatorRadius")]
        public int RangeIndicatorRadius
        {
            get;
            set;
        }

        /// <summary>
        /// Sources and colors pair up by band name; for example, loFailSource goes with
        /// loFailColor. Colors are plain strings with no format check here.
        /// </summary>
        [ConfigXMLField("loLimitSource")]
        public string LoLimitSource
        {
            get;
            set;
        }

        [ConfigXMLField("loFailSource")]
        public string LoFailSource
        {
            get;
            set;
        }

        [ConfigXMLField("loWarmSource")]
        public string LoWarmSource
        {
            get;
            set;
        }

        [ConfigXMLField("hiLimitSource")]
        public string HiLimitSource
        {
            get;
            set;
        }

        [ConfigXMLField("hiFailSource")]
        public string HiFailSource
        {
            get;
            set;
        }

        [ConfigXMLField("hiWarmSource")]
        public string HiWarmSource
        {
            get;
            set;
        }

        [ConfigXMLField("loLimitColor")]
        public string LoLimitColor
        {
            get;
            set;
        }

        [ConfigXMLField("loFailColor")]
        public string LoFailColor
        {
            get;
            set;
        }

        [ConfigXMLField("loWarmColor")]
        public string LoWarmColor
        {
            get;
            set;
        }

        [ConfigXMLField("hiWarmColor")]
        public string HiWarmColor
        {
            get;
            set;
        }

        [ConfigXMLField("hiFailColor")]
        public string HiFailColor
        {
            get;
            set;
        }

        [ConfigXMLField("hiLimitColor")]
        public string HiLimitColor
        {
            get;
            set;
        }

        public GaugeControlDefinition() : base()
        {}
    }
}
