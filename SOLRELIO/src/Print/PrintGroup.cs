/*
 * Named, labelled group of printable items. Children starts as an empty list, while subGroup stays
 * null until assigned and hasSubGroup is set independently of it.
 */
using System.Collections.Generic;

using SOLRELIO.Common;

namespace SOLRELIO.Print
{
    public class PrintGroup
    {
        public PrintGroup()
        {
            Children = new List<SOLRELIO.Data.IPrintable>();
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        public string Label { get; set; }

        public List<SOLRELIO.Data.IPrintable> Children { get; set; }

        public List<PrintGroup> subGroup; 

        public bool hasSubGroup;
    }
}
