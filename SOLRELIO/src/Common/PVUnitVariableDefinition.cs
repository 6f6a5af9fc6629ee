/*
 * Enum variable definition whose constructor presets TypeOf to "PVUnitVariable" and UpdateOnWrite
 * to true.
 */
using System;

namespace SOLRELIO.Common
{
    [Serializable]
    public class PVUnitVariableDefinition : EnumVariableDefinition
    {
        public PVUnitVariableDefinition()
        {
            TypeOf = "PVUnitVariable";
            UpdateOnWrite = true;
        }
    }
}
