using System;

namespace SOLRELIO.Localization
{
    /// <summary>
    /// This is Delegate declaration for Changing the language on application.
    /// </summary>
    /// <param name="culture"></param>
    public delegate void LanguageChangedDelegate(string culture);

    /// <summary>
    /// Public interface to provides services for Localization.
    /// </summary>
    public interface IResourceProvider : IDisposable
    {
        event LanguageChangedDelegate LanguageChanged;
        string GetString(string lookupString);
        string LanguageChange { get; set; }
        void Dispose();
        bool Load(string resourceFile);
        void OnLanguageChanged(string culture);   
    }
   
}
