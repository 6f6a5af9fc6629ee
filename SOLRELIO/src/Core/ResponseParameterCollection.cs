/*
 * A plain list of response parameters, with no behavior beyond List.
 */
using System.Collections.Generic;

namespace SOLRELIO.Core
{
    public class ResponseParameterCollection : List<IParameter>
    {
          public ResponseParameterCollection()
            : base()
        {
        }
    }
}
