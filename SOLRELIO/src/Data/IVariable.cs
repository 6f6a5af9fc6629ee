/*
 * Contract for a named, disposable variable tied to a client device: it holds a value with update
 * and last-read timestamps, an optional unit variable, a formatter and a set of variables to
 * refresh, reports expiry and cacheability, and raises ValueChanged.
 */
using System;

using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Common;
using SOLRELIO.Formatters;

namespace SOLRELIO.Data
{
    /// <summary>
    /// This interface is implemented by variable & 
    /// its derived classes.
    /// </summary>
    public interface IVariable : IDisposable
    {       
        string Name { get; }

        object Value { get;}

        DateTime Updated { get;}

        event ValueChangedDelegate ValueChanged;

        IClientDevice Device { get; }

        IVariable Unit { get; }

        VariableCollection RefreshVariables { get; }

        bool IsExpired { get; }

        bool IsCacheable { get; }

        IFormatter Formatter { get; }

        DateTime LastReadTimeStamp { get; }


        void Initialize();

        /// <summary>
        /// UpdateValue takes either a raw value or an item read result.
        /// </summary>
        void UpdateValue(object value);
       
        void UpdateValue(ItemValueResult valueResult);

        /// <summary>
        /// Lets callers raise ValueChanged explicitly.
        /// </summary>
        void FireValueChanged();

        void Close();      
    }
}
