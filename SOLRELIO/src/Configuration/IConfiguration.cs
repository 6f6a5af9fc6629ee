/*
 * Contract for a disposable configuration that loads from a path, holds named sections that can be
 * added, looked up, tested and removed by name or object, and exposes a type loader.
 */
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Configuration
{
    public interface IConfiguration : IDisposable
    {
        bool AddSection(Section section);
        Section GetSection(string sectionName);
        bool HasSection(string sectionName);
        bool RemoveSection(Section section);
        bool RemoveSection(string sectionName);
        bool Load(string path);
        ITypeLoader TypeLoader { get; }
    }
}
