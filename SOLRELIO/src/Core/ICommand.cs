/*
 * Contract for a named, disposable command pairing request and response parameter collections.
 */
using System;

namespace SOLRELIO.Core
{
    public interface ICommand : IDisposable
    {
        string Name { get; set; }
        RequestParameterCollection Requests { get; set; }
        ResponseParameterCollection Responses { get; set; }
    }
}
