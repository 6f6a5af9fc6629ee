/*
 * Layout definition with one setting, isLastChildFill. The constructor turns it on, so it is true
 * unless it is later set to false.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    [Serializable]
    public class DockLayoutDefinition : SOLRELIO.Common.LayoutDefinition
    {
        [ConfigXMLField("isLastChildFill")]
        public bool IsLastChildFill { get; set; }

        public DockLayoutDefinition()
            : base()
        {
            this.IsLastChildFill = true;
        }
    }
}
