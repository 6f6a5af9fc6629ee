/*
 * A control definition that adds nothing to ControlDefinition.
 */
namespace SOLRELIO.Controls
{
    using SOLRELIO.Configuration;
    using System;

    [System.Serializable]
    public class TabControlDefinition : SOLRELIO.Common.ControlDefinition
    {
        public TabControlDefinition() { }
    }
}
