/*
 * A widget definition that adds no settings to WidgetDefinition.
 */
namespace SOLRELIO.Controls
{
    using System;

    [Serializable]
    public class AlertWidgetDefinition : WidgetDefinition
    {
        public AlertWidgetDefinition() { }        
    }
}
