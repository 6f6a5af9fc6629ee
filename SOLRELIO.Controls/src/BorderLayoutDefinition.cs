namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of the BorderLayout
    /// </summary>
    [Serializable]
    public class BorderLayoutDefinition : SOLRELIO.Common.LayoutDefinition
    {
        public BorderLayoutDefinition() : base()
        {           
            TypeOf = "GroupLayout";
        }        
    }
}
