/*
 * Layout definition that sets the inherited TypeOf to "SOLRELIOBorder" on construction and adds
 * nothing else.
 */
namespace SOLRELIO.Controls
{
    using System;

    [Serializable]
    public class GroupLayoutDefinition : SOLRELIO.Common.LayoutDefinition
    {
        public GroupLayoutDefinition() : base()
        {           
            TypeOf = "SOLRELIOBorder";
        }   
    }
}
