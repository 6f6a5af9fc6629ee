/*
 * Layout definition that adds a columnCount setting. It starts at 0, and nothing in this class
 * keeps it positive.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    [Serializable]
    public class GridDefinition : SOLRELIO.Common.LayoutDefinition
    {
        private int _ColumnCount;

        public GridDefinition() : base()
        {           
        }

        [ConfigXMLField("columnCount")]
        public int ColumnCount
        {
            get { return _ColumnCount; }
            set { _ColumnCount = value; }
        }
    }
}
