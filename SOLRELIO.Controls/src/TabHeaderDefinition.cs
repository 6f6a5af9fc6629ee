using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;


namespace SOLRELIO.Controls
{
    [Serializable]
    public class TabHeaderDefinition : ControlDefinition
    {
        public TabHeaderDefinition()
        {
            // set the default name of each tab headers
            Name = "Header";
        }
    }
}
