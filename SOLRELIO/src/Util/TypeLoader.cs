/*
 * Resolves a type from a "TypeName, AssemblyName" string through the package. When the package
 * locates a matching DLL file, the assembly is loaded from that file; otherwise it is loaded by
 * the full name the package supplies. Every failure is logged and returned as null.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SOLRELIO.Core;

namespace SOLRELIO.Util
{
    public class TypeLoader : ITypeLoader
    {
        protected ILogger _Log;

        private SOLRELIO.Core.IDPIPackage _Package;

        public IDPIPackage Package {
            get { return _Package; }
        }

        public TypeLoader (SOLRELIO.Core.IDPIPackage package, ILogger logger) {
            _Log = logger;
            _Package = package;
        }
        
        public System.Type LoadType (string path) {
            Type type = null;
            if (string.IsNullOrEmpty (path)) {
                _Log.Error ("TypeLoader::LoadType: Load Type failed. path is null or empty.", LogType.Application);
                return type;
            }

            // Exactly one comma is accepted. "Lib.Parser, Lib" splits into type "Lib.Parser" and
            // assembly "Lib", while a name carrying version or culture parts has more commas and
            // is rejected.
            string[] args = path.Split (new char[] { ',' });
            if (args.Length != 2) {
                _Log.Error (string.Format ("TypeLoader::LoadType: Load Type failed. Invalid Argument {0}", path), LogType.Application);
                return type;
            }

            string typeOf = args.FirstOrDefault ().Trim ();
            string assemblyName = args.LastOrDefault ().Trim ();

            if (string.IsNullOrEmpty (typeOf)) {
                _Log.Error (string.Format ("TypeLoader::LoadType: Load Type failed.Requested Type is null in the input argument {0}", path), LogType.Application);
                return type;
            }

            if (string.IsNullOrEmpty (assemblyName)) {
                _Log.Error (string.Format ("TypeLoader::LoadType: Load Type failed.Requested assembly is null in the input argument {0}", path), LogType.Application);
                return type;
            }

            
            try {
                Assembly asmbyName = null;
                // For assembly "Lib", the package is asked for the absolute path of "Lib.dll". If
                // no file is there, Assembly.Load gets the full name the package gives for "Lib".
                string assemblyPath = _Package.GetFileAbsoultePath(string.Format("{0}.dll", assemblyName));
                if (File.Exists (assemblyPath)) {
                    asmbyName = Assembly.LoadFrom (assemblyPath);
                } else {
                    assemblyName = _Package.GetAssemblyFullName(assemblyName);
                    asmbyName = Assembly.Load (assemblyName);
                }
                
                if (asmbyName != null) {
                    // Assembly.GetType returns null for a name the assembly does not contain, so
                    // an unknown type gives null without an exception.
                    type = asmbyName.GetType (typeOf);
                }
            } catch(Exception ex) {
                // Load errors are logged together with the exception and fall through to return
                // null.
                _Log.Exception (string.Format ("TypeLoader::LoadType: Load Type failed for the type {0} from the assembly {1}", typeOf, assemblyName), ex, LogType.Application);
            }
            return type;
        }    
    }
}
