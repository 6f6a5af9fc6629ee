/*
 * Control definition that adds a controltype string, a constantItemName string and a
 * horizontalAlignment flag.
 */
namespace SOLRELIO.Controls
{
    using SOLRELIO.Configuration;
    using System;

    [Serializable]
    public class PVAssignmentDefinition : SOLRELIO.Common.ControlDefinition
    {
        [ConfigXMLField("controltype")]
        public string ControlType { get; set; }

        /// <summary>
        /// Unlike the string HorizontalAlignment of ButtonDefinition, this alignment is a bool and
        /// starts false.
        /// </summary>
        private bool _horizontalAlignment;

        [ConfigXMLField("horizontalAlignment")]
        public bool HorizontalAlignment
        {
            get { return _horizontalAlignment; }
            set { _horizontalAlignment = value; }
        }

        [ConfigXMLField("constantItemName")]
        public string ConstantItemName { get; set; }

        public PVAssignmentDefinition() : base() { }
    }
}
