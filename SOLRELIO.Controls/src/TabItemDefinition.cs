/*
 * Control definition that adds a headerTemplateStyle flag. The constructor sets the flag to false,
 * and it stays false until assigned otherwise.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Controls;

    [System.Serializable]
    public class TabItemDefinition : SOLRELIO.Common.ControlDefinition
    {
        [ConfigXMLField("headerTemplateStyle")]
        public bool HeaderTemplateStyle { get; set; }

        public TabItemDefinition() : base()
        {
            this.HeaderTemplateStyle = false;            
        }
    }
}
