/*
 * Control definition that names itself "Header" on construction and adds no settings.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;
using SOLRELIO.Common;

    [Serializable]
    public class TableHeaderDefinition : ControlDefinition
    {
        public TableHeaderDefinition()
        {
            this.Name = "Header"; 
        }        
    }
}
