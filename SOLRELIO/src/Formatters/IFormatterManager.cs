using System;
using System.Collections.Generic;
using SOLRELIO.Delegates;

namespace SOLRELIO.Formatters
{
    public interface IFormatterManager : IDisposable
    {
        bool Initialize();
        void ReadFormatter(string formatter);
        void ReadFormatters(List<string> formatters);
        void ReadAll();
        void Expire();
         /// <summary>
        /// Returns the string related to the specified formatter type and value. 
        /// Currently "Enumeration" or "FormatString" are the value strings for formatter type.
        /// For ex: if formater type is "enumeration" then value is value of the variable and formatstring 
        /// is the name of enumeration node in device dictionary.
        /// </summary>
        /// <param name="formatterType"></param>
        /// <param name="value">Unformatted value</param>
        /// <param name="formatString"></param>
        /// <returns> Formatted value </returns>
        string GetFormattedText(string formatterType, object value, string formatString);
        
        event AllFormattersReadCompleteDelegate OnAllFormattersReadComplete;
    }
}
