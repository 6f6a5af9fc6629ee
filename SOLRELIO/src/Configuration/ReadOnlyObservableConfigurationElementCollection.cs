/*
 * Wraps configuration elements in a read-only observable collection that can also dispose them.
 * ToReadOnlyCollection copies the elements of a ConfigurationElementCollection into a fresh
 * ObservableCollection and gives an empty wrapper when the source is null.
 */
using System;
using System.Collections.ObjectModel;

namespace SOLRELIO.Configuration
{
    public class ReadOnlyObservableConfigurationElementCollection : ReadOnlyObservableCollection<IConfigurationElement>, IDisposable
    {
        public ReadOnlyObservableConfigurationElementCollection (ObservableCollection<IConfigurationElement> collection) : base(collection) {}
        public static ReadOnlyObservableConfigurationElementCollection ToReadOnlyCollection (ConfigurationElementCollection collection)
        {
            ObservableCollection<IConfigurationElement> observable = new ObservableCollection<IConfigurationElement>();
            if (collection != null) {
                foreach (IConfigurationElement child in collection) {
                    observable.Add (child);
                }
            }
            return new ReadOnlyObservableConfigurationElementCollection(observable);
        }

        public void Dispose() 
        {
            Dispose (true);
            GC.SuppressFinalize (this);
        }

        /// <summary>
        /// Disposes every non-null element and then clears the wrapped list, so the collection is
        /// empty afterwards. Only the true path does any work, and Dispose() is its only caller.
        /// </summary>
        private void Dispose(bool disposable)
        {
            if (disposable) {
                var enumerator = this.GetEnumerator ();
                if (enumerator != null) {
                    while (enumerator.MoveNext ()) {
                        var disposableElement = enumerator.Current as IConfigurationElement;
                        if (disposableElement != null) {
                            disposableElement.Dispose ();
                            disposableElement = null;
                        }
                    }
                }
                if (this.Items != null) {
                    this.Items.Clear ();    
                }
            }
        }
    }
}
