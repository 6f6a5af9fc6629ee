/*
 * Control definition holding six string keys, each null until configured; the empty constructor
 * adds no defaults beyond those ControlDefinition sets.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;


namespace SOLRELIO.Controls
{
    [Serializable]
    public class TankLinearizationDefinition : ControlDefinition
    {
        public TankLinearizationDefinition()
        {
        }

        /// <summary>
        /// Values are stored as given, with no parsing or validation.
        /// </summary>
        [ConfigXMLField("h1Item")]
        public string H1Item { get; set; }

        [ConfigXMLField("h2Item")]
        public string H2Item { get; set; }

        [ConfigXMLField("h3Item")]
        public string H3Item { get; set; }

        [ConfigXMLField("h4Item")]
        public string H4Item { get; set; }

        [ConfigXMLField("dItem")]
        public string DItem { get; set; }

        [ConfigXMLField("fhItem")]
        public string FhItem { get; set; }

    }
}
