/*
 * A control definition with no settings beyond those of ControlDefinition.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    [Serializable]
    public class PDQControlDefinition : SOLRELIO.Common.ControlDefinition
    {
        public PDQControlDefinition() : base() { } 
    }
}
