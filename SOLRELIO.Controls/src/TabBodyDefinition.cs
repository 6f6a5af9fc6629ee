using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;


namespace SOLRELIO.Controls
{
    [Serializable]
    public class TabBodyDefinition : ControlDefinition
    {
        public TabBodyDefinition()
        {
            // set the default name of each tab bodies
            Name = "Body";
        }
    }
}
