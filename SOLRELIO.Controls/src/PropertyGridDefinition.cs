/*
 * A layout definition that adds nothing to LayoutDefinition.
 */
namespace SOLRELIO.Controls
{
    using System;

    [Serializable]
    public class PropertyGridDefinition : SOLRELIO.Common.LayoutDefinition
    {
        public PropertyGridDefinition()
        {   
        }
    }
}
