/*
 * Keeps variables keyed by their Name, so lookups by name work and adding a second variable with
 * the same Name is rejected. Dispose disposes every member and then empties the collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using SOLRELIO.Common;
using System.Collections;

namespace SOLRELIO.Data
{
    public class VariableCollection : KeyedCollection<string, IVariable>, IDisposable 
    {

        protected override string GetKeyForItem(IVariable item)
        {
            return item.Name;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (Items != null)
            {
                IEnumerator items = GetEnumerator();
                if (items != null)
                {
                    while (items.MoveNext())
                    {
                        IVariable variable = items.Current as IVariable;
                        if (variable != null)
                        {
                            variable.Dispose();
                            variable = null;
                        }
                    }
                }
                // Runs after disposal so no disposed variable stays reachable through the
                // collection.
                Clear();
            }
        }

        #endregion
    }
}
