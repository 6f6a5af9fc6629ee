/*
 * A control definition with no settings beyond ControlDefinition.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    [Serializable]
    public class TableRowDefinition : SOLRELIO.Common.ControlDefinition
    {
        public TableRowDefinition()
        {
        }
    }
}
