/*
 * Configuration element for a row. It exposes its children as column definitions, adds an enableIf
 * string that starts empty, and has a height that the constructor sets to 500.
 */
namespace SOLRELIO.Controls
{
    using SOLRELIO.Configuration;
    using System.Collections.Generic;

    [System.Serializable]
    public class RowDefinition : ConfigurationElement
    {

        public RowDefinition() : base() 
        { this._Height = 500;}
        /// <summary>
        /// Builds a new list on each read by casting every child to ColumnDefinition, so a child of
        /// any other type throws InvalidCastException. Adding to the returned list does not change
        /// Children.
        /// </summary>
        public List<ColumnDefinition> Columns
        {
            get
            {
                List<ColumnDefinition> layout = new List<ColumnDefinition>();
                foreach (var item in this.Children)
                {
                    object child = item;
                    ColumnDefinition col = (ColumnDefinition)child;
                    layout.Add(col);
                }
                return layout;
            }
        }

        private string _enableIf = string.Empty;

        [ConfigXMLField("enableIf")]
        public string EnableIf
        {
            get { return _enableIf; }
            set { _enableIf = value; }
        }


        /// <summary>
        /// The field initializer gives -1, but the constructor runs afterwards and sets 500.
        /// </summary>
        protected int _Height = -1;

        [ConfigXMLField("height")]
        public int Height 
        {
            get { return _Height; }
            set { _Height = value; }
        }
    }
}
