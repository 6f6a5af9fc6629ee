/*
 * A plain list of parameters for a request; it adds nothing to List of IParameter.
 */
using System.Collections.Generic;

namespace SOLRELIO.Core
{
    public class RequestParameterCollection : List<IParameter>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RequestParameterCollection()
            : base()
        {
        }
    }
}
