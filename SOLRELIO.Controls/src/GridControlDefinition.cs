/*
 * Control definition whose constructor presets the inherited _Width to 800, _Height to 200, and
 * _left and _top to 0.
 */
namespace SOLRELIO.Controls
{
    using SOLRELIO.Configuration;
    using System;

    [Serializable]
    public class GridControlDefinition : SOLRELIO.Common.ControlDefinition
    {
        public GridControlDefinition() : base() { this._Height = 200; this._Width = 800; this._left = 0; this._top = 0; }   
    }
}
