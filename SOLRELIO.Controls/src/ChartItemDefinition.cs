/*
 * A control definition that adds nothing to ControlDefinition.
 */
namespace SOLRELIO.Controls
{
    [System.Serializable]
    public class ChartItemDefinition : SOLRELIO.Common.ControlDefinition
    {
        public ChartItemDefinition() { }
    }
}
