/*
 * A widget definition with no members of its own, not even a constructor.
 */
namespace SOLRELIO.Controls
{
    using SOLRELIO.Configuration;
    using System;

    [System.Serializable]
    public class TabWidgetDefinition : WidgetDefinition
    {
    }
}
