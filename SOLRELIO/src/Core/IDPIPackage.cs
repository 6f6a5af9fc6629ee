/*
 * Contract for a package exposing an application path, file access by relative path (as an
 * absolute path, reader, stream, text or bytes), assembly full-name lookup and a Load step.
 */
using System.IO;
namespace SOLRELIO.Core
{
    public interface IDPIPackage
    {
        string AppplicationPath{ get; }
        #region File IO operations 
        string GetFileAbsoultePath(string relativePath);
        StreamReader GetFileStreamReader(string relativePath);
        Stream GetFileStream(string relativePath);
        string GetFileContent(string relativePath);
        byte[] GetFileBinaryData(string relationPath);
        #endregion File IO operations  

        #region GetAssemblyFullName
        string GetAssemblyFullName(string name);
        #endregion GetAssemblyFullName

        #region Load Device Interface File
        bool Load();
        #endregion Load Device Interface File
    }
}
