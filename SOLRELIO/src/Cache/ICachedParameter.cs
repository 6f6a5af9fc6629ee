/*
 * Contract for a named cached value that can expire, be invalidated or updated.
 */
using System;

namespace SOLRELIO.Cache
{
    public interface ICachedParameter : IDisposable
    {
        string Name { get; }
        object Value { get; }
        bool IsExpired { get; }

        void InValidate();
        void Update(object value);
    }
}
