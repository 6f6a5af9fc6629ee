using System;

namespace SOLRELIO.Core
{
    public class AssemblyPackageInformation
    {
        #region Member variables

        private string _Name = string.Empty;
        private string _Version = string.Empty;
        private string _PublicKeyToken = string.Empty;
        private string _Path = string.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Makes an Instance for Storing Information.
        /// </summary>
        /// <param name="name">Name of the Package</param>
        /// <param name="version">Version of the Package</param>
        /// <param name="publicKeyToken">PublicKeyToken of the Package</param>
        /// <param name="path">FilePath of the Package</param>
        public AssemblyPackageInformation( string name, string version, string publicKeyToken, string path )
        {
            _Name = name;
            _Version = version;
            _PublicKeyToken = publicKeyToken;
            _Path = path;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Property to get Package(AssemblyName) Name.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
        }

        /// <summary>
        /// Property to get Version of the Package
        /// </summary>
        public string Version
        {
            get
            {
                return _Version;
            }

        }

        /// <summary>
        /// Property to get PublicKeyToken of the Package
        /// </summary>
        public string PublicKeyToken
        {
            get
            {
                return _PublicKeyToken;
            }
        }

        /// <summary>
        /// Property to get Path of the Package
        /// </summary>
        public string Path
        {
            get
            {
                return _Path;
            }
        }


        #endregion
    }
}
