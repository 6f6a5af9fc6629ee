/*
 * Container definition whose constructor presets the inherited _Width to 1000, _Height to 200, and
 * _left and _top to 0.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    [Serializable]
    public class GroupBoxLayoutDefinition : ContainerDefinition
    {
        public GroupBoxLayoutDefinition() : base() { this._Height = 200; this._Width = 1000; this._left = 0; this._top = 0;   }        
    }
}
