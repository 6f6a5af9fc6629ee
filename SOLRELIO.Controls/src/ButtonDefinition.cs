/*
 * Configuration element for a button that adds action, action type, alignment, minimum size and
 * style settings to the common control definition. The constructor presets the action type and
 * horizontal alignment. Action falls back to the control's Name whenever no action is stored.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    /// <summary>
    /// Defines the behavior of a widget associated with buttons
    /// </summary>
    [Serializable]
    public class ButtonDefinition : SOLRELIO.Common.ControlDefinition
    {
        #region Constructors
        /// <summary>
        /// ActionType starts as "Event" and HorizontalAlignment as "Stretch", and any value
        /// assigned later replaces them; MinWidth and MinHeight start at 0.
        /// </summary>
        public ButtonDefinition() : base() { ActionType = "Event"; this.HorizontalAlignment = "Stretch"; }        
        #endregion

        #region Properties

        private string _Action;

        [ConfigXMLField("action")]
        public string Action
        {
            get
            {
                // A null field means no action was assigned, so Name is returned instead. An empty
                // string is not null, so it is returned as is.
                if (_Action == null)
                {
                    return this.Name;
                }

                return _Action;
            }
            set
            {
                _Action = value;
            }
        }

        private string _ActionType;

        [ConfigXMLField("actionType")]
        public string ActionType
        {
            get { return _ActionType; }
            set { _ActionType = value; }
        }

        private string _HorizontalAlignment;

        [ConfigXMLField("horizontalAlignment")]
        public string HorizontalAlignment
        {
            get { return _HorizontalAlignment; }
            set { _HorizontalAlignment = value; }
        }

        private int _minwidth;

        [ConfigXMLField("minwidth")]
        public int MinWidth
        {
            get { return _minwidth; }
            set { _minwidth = value; }
        }

        private int _minheight;

        [ConfigXMLField("minheight")]
        public int MinHeight
        {
            get { return _minheight; }
            set { _minheight = value; }
        }

        [ConfigXMLField("style")]
        public string Style { get; set; }

        #endregion
    }
}
