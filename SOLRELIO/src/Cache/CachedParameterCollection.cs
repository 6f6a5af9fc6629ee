using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SOLRELIO.Cache
{
    /// <summary>
    /// Contains all cached parameter information
    /// </summary>
    public class CachedParameterCollection:KeyedCollection<string, ICachedParameter>, IDisposable
    {
        #region Constructors and Destructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CachedParameterCollection()
        {
        }
        #endregion Constructors and Destructor

        #region IDispose Interface
        /// <summary>
        /// Diposes all the memory used by this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes all the memory used by this object. This function should be called
        /// by the users of this calss when they  are done using the object.
        /// </summary>
        /// <param name="isDisposable">true if object was not disposed already</param>
        protected void Dispose(bool isDisposable)
        {
            // No unmanaged resources for now.
        }
        #endregion IDispose Interface

        #region keyCollection Overrides / Interface

        /// <summary>
        /// Gets the parameter name of passed in ICachedParameter object
        /// </summary>
        /// <param name="item">ICachedParameter object derived from CachedParameter</param>
        /// <returns></returns>
        protected override string GetKeyForItem(ICachedParameter item)
        {
            if (item == null || string.IsNullOrEmpty(item.Name))
            {
                return string.Empty;
            }

            return item.Name;
        }
        #endregion keyCollection Override / Interface
    }
}
