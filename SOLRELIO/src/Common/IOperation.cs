/*
 * Contract for a named, disposable operation run through a bool-returning Execute.
 */
using System;

namespace SOLRELIO.Common
{
    public interface IOperation : IDisposable
    {
        bool Execute();
        string Name { get; }
    }
}
