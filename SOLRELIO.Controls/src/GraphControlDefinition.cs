/*
 * Widget definition for a graph. The constructor sets a default back color, and minutesToShow
 * starts at 10 unless it is assigned another value.
 */
namespace SOLRELIO.Controls
{
    using SOLRELIO.Configuration;

    [System.Serializable]
    public class GraphControlDefinition : WidgetDefinition
    {
        public GraphControlDefinition()
        {
            this.BackColor = "FF0000FF";
        }

        private int _MinutesToShow = 10;

        [ConfigXMLField("minutesToShow")]
        public int MinutesToShow
        {
            get
            {
                return _MinutesToShow;
            }
            set
            {
                _MinutesToShow = value;
            }
        }

    }

}
