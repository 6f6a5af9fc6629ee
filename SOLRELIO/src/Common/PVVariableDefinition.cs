/*
 * Enum variable definition subtype that adds no members or defaults.
 */
using System;

namespace SOLRELIO.Common
{
    [Serializable]
    public class PVVariableDefinition : EnumVariableDefinition
    {
        public PVVariableDefinition()
        {
         
        }
    }
}
