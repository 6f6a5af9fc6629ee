/*
 * Declares a loader that returns a Type for a path string and exposes a package.
 */
using System;
using SOLRELIO.Core;

namespace SOLRELIO.Util
{
    public interface ITypeLoader
    {
        IDPIPackage Package { get; }
        Type LoadType(string path);
    }
}
