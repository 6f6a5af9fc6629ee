/*
 * A list of DiagnosticInfo items that can be built from an array, including by implicit
 * conversion, and cloned into a new list.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Util;

namespace SOLRELIO.Common
{
    public class DiagnosticInfoCollection : List<DiagnosticInfo>, ICloneable
    {
        public DiagnosticInfoCollection()
            : base()
        { }

        public DiagnosticInfoCollection( IEnumerable<DiagnosticInfo> collection )
            : base( collection )
        { }

        public DiagnosticInfoCollection( int capacity )
            : base( capacity )
        { }

        /// <summary>
        /// This implicit conversion lets a DiagnosticInfo array be assigned or passed wherever a
        /// DiagnosticInfoCollection is expected.
        /// </summary>
        public static implicit operator DiagnosticInfoCollection( DiagnosticInfo[] values )
        {
            Guard.ArgumentNotNull( values, "values" );

            return ToDiagnosticInfoCollection( values );
        }

        /// <summary>
        /// Converts a DiagnosticInfo Array to DiagnosticInfoCollection
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static DiagnosticInfoCollection ToDiagnosticInfoCollection( DiagnosticInfo[] values )
        {
            Guard.ArgumentNotNull( values, "values" );

            if( values != null )
            {
                return new DiagnosticInfoCollection( values );
            }
            return new DiagnosticInfoCollection();
        }
        #region ICloneable Members

        public object Clone()
        {
            // Clone copies only the list: the new collection holds the same DiagnosticInfo
            // references, so a change to an item shows in both.
            return new DiagnosticInfoCollection( this );
        }

        #endregion
    }
}
