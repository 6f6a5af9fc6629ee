/*
 * Contract for a disposable formatter that turns a value into text using a format string and
 * raises OnInitialized for its initialization.
 */
using System;
using SOLRELIO.Delegates;

namespace SOLRELIO.Formatters
{
    public interface IFormatter : IDisposable
    {
        bool IsInitialized { get; set; }
        string Format(object value, string formatString);
        void InitializeFormatter();
        event FormatterInitializedDelegate OnInitialized;
    }


}
