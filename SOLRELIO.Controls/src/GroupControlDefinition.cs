namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;

    /// <summary>
    /// Defines the behavior of a group control
    /// </summary>
    [Serializable]
    public class GroupControlDefinition : LayoutDefinition
    {
        public GroupControlDefinition()
        {
            this.UnitLabel = string.Empty;
        }

        [ConfigXMLField("unitLabel")]
        public string UnitLabel { get; set; }        
    }
}
