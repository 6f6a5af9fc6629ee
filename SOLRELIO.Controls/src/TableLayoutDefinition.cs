/*
 * Control definition that adds canUserReorderColumns. The constructor sets it to false explicitly,
 * which is the same value a bool starts with.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;
    using SOLRELIO.Common;

    [Serializable]
    public class TableLayoutDefinition : ControlDefinition
    {
        public TableLayoutDefinition()
        {           
            this.CanUserReorderColumns = false;
        }

        [ConfigXMLField("canUserReorderColumns")]
        public bool CanUserReorderColumns { get; set; }    
    }
}
