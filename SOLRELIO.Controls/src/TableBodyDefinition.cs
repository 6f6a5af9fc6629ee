/*
 * Control definition that names itself "Body" on construction and adds no settings.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;
    using SOLRELIO.Common;
    
    [Serializable]
    public class TableBodyDefinition : ControlDefinition
    {
        public TableBodyDefinition()
        {
            this.Name = "Body"; 
        }
    }
}
