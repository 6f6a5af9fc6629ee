using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Resources;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using SOLRELIO.Util;

namespace SOLRELIO.Core
{   
    public class DPIPackage : IDPIPackage
    {
        #region Member Fields

        private AssemblyPackageInformation _PackageInfo;
        private Assembly _PackageAssembly;
        protected ILogger _Log;
        private Dictionary<String, String> _DependentAssembliesMap = new Dictionary<string, string>();

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public DPIPackage(AssemblyPackageInformation packageInfo, ILogger logger)
        {
            _Log = logger;
            _PackageInfo = packageInfo;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Description : Intialize Package Assembly
        /// Caller  : DPIManager
        /// CallPath :
        /// DPIManager::LoadPackages --> DPIManager::AddPackage --> DPIManager::LoadPackageAssembly
        /// API Calls :
        /// DPIPackage::LoadPackageAssembly --> Validates PackageInformation, --> Assembly::LoadFrom
        /// log all errors to Application logfile
        /// Returns true if loads the package assembly sucessfully otherwise returns false.
        /// </summary>
        public Boolean Load()
        {
            Boolean retValue = true;

            retValue &= LoadPackageAssembly();
            if (!retValue)
            {
                _Log.Error("DPIPackage:Load. Failed to load Package Assembly.", LogType.Application);
                return retValue;
            }

            retValue &= LoadDependentAssemblies();
            if (!retValue)
            {
                _Log.Error("DPIPackage:Load. Failed to load dependent assemblies.", LogType.Application);
            }

            _Log.Debug("DPIPackage:Load. Package assembly and dependent assemblies are loaded sucessfully.", LogType.Application);

            return retValue;
        }

        /// <summary>
        /// Description : Retruns the absolute path of the requested file
        /// Caller  : FeatureBase
        /// CallPath :
        /// FeatureBase::Read --> FeaureBase::Initialize --> DPIPackage::GetFileAbsolutePath
        /// API Callers :
        /// N/A logs all errors to Application log file
        /// Retruns the absolute path else returns empty string.
        /// </summary>
        public String GetFileAbsoultePath(string resourcePath)
        {
            if (String.IsNullOrEmpty(resourcePath))
            {
                _Log.Error("DPIPackage:GetFileAbsoultePath. requested resource name is empty.", LogType.Application);
                return _PackageInfo.Path;
            }
            if (resourcePath.StartsWith("\\"))
            {
                resourcePath = resourcePath.TrimStart(new char[] { '\\' });
            }
            return Path.Combine(_PackageInfo.Path, resourcePath);
        }

        /// <summary>
        /// Description : Retruns the resource path(embedded) of the requested file
        /// Caller  : This is a private method and used to get the uri information of any file in application
        /// CallPath :
        /// DPIPackage::GetFileStream --> DPiPackage::GetResourcePath --> Assembly::GetManifestResourceNames
        /// API Callers :
        /// N/A logs all errors to Application log file
        /// Retruns the absolute uri of the file else returns empty string.
        /// </summary>
        private string GetResourcePath(String resourceName)
        {
            String filepath = String.Empty;
            if (_PackageAssembly != null)
            {
                String[] resourcesInAssembly = _PackageAssembly.GetManifestResourceNames();

                if (resourcesInAssembly == null)
                {
                    _Log.Error(String.Format("DPIPackage::GetFilePath: No resources are found in the loaded assembly {0}", _PackageAssembly.FullName), LogType.Application);
                    return filepath;
                }

                resourceName = String.Format(".{0}", resourceName);
                filepath = resourcesInAssembly.Where(p => p.Contains(resourceName)).FirstOrDefault();
                if (String.IsNullOrEmpty(filepath))
                {
                    _Log.Error(String.Format("DPIPackage::GetFilePath: Resource {0} is not found in package assembly {1}", resourceName, _PackageAssembly.FullName), LogType.Application);
                }
            }
            else
            {
                _Log.Error(String.Format("DPIPackage::GetFilePath: Unable to load resource {0}. Package assembly is null.", resourceName), LogType.Application);

            }
            return filepath;
        }

        /// <summary>
        /// Description : Get the StreamReader object for the requested resource
        /// Caller : FeatureBase::CreateIFeatureMMHandler
        /// CallPath :
        /// FeatureBase::CreateIFeatureMMHandler --> DPIPackage::GetFileStreamReader
        /// API Callers :
        /// DPIPackage::GetFileStreamReader --> DPIPackage::GetFileStream, log all errors to Application log file
        /// Retruns the StreamReader object for the requested resource Otherwise returns NULL
        /// </summary>
        public StreamReader GetFileStreamReader(String resourceName)
        {
            StreamReader streamReader = null;
            Stream responseStream = GetFileStream(resourceName);

            if (responseStream != null)
            {
                streamReader = new StreamReader(responseStream);
            }
            else
            {
                _Log.Error(String.Format("DPIPackage::GetFileStreamReader: Unable to get the stream reader for the resource {0}", resourceName), LogType.Application);
            }
            return streamReader;
        }

        /// <summary>
        /// Description : Get the Stream object for the request resource
        /// Caller : FeatureBase::Read
        /// CallPath :
        /// FeauterBase::Read --> FeatureBase::LoadFeatureMetaData --> DPIPackage::GetFileStream
        /// API Callers :
        /// DPIPackage::GetFileStream --> DPIPackage::GetResourcePath, --> PackagingHelpers::GetStreamFromAssembly, log all errors to Application log file
        /// Retruns the stream object if the requested resource is available else returns NULL
        /// </summary>
        public  Stream GetFileStream(String resourceName)
        {
            Stream stream = null;
            String resourcePath = GetResourcePath(resourceName);
            if (!String.IsNullOrEmpty(resourcePath))
            {
                try
                {
                    stream=_PackageAssembly.GetManifestResourceStream(resourcePath);   
                }
                catch (Exception ex)
                {
                    _Log.Error(String.Format("DPIPackage::GetFileStream. Failed to get the sream for the resource {0}. Exception details --> {1}", resourceName, ex.Message), LogType.Application);
                }
            }
            else
            {
                _Log.Error(String.Format("DPIPackage::GetFileStream. Unable to get {0} resource stream", resourceName), LogType.Application);
            }

            return stream;
        }

        /// <summary>
        /// Description : Get the file content of the requested resource as a string;
        /// Caller :
        /// CallPath :
        /// FeatureMetadataFactory --> FeatureMetaData::GetMetadataContent --> SoftwareConfigurationItem::GetFileContent --> PackagingHelpers::GetStringFromStreamByResourceName
        /// API Callers :
        /// DPIPackage::GetFileContent --> DPIPackage::GetFileStreamReader, --> Strem::ReadToEnd(),log all errors to Application log file 
        /// Retruns the resource information as a string or "" (Empty string)
        /// </summary>
        public  string GetFileContent(String resourceName)
        {
            String fileContent = String.Empty;
            using (StreamReader streamReader = GetFileStreamReader(resourceName))
            {
                if (streamReader != null)
                {
                    fileContent = streamReader.ReadToEnd();
                }
                else
                {
                    _Log.Error(String.Format("DPIPackage::GetFileContent. Unable to get {0} resource content", resourceName), LogType.Application);
                }
            }
            return fileContent;
        }

        /// <summary>
        /// Description : Get the Binary data of the requested image(PNG only) as a byte[];
        /// Caller : ImageMMHandler::CreateImageMMdata
        /// CallPath :
        /// GetFileBinaryData --> PackagingHelpers.WritePNGImageToStream
        /// API Callers :
        /// DPIPackage::GetFileBinaryData --> DPIPackage::GetFileStream, --> Strem::Read(),--> Stream::Write(),log all errors to Application log file , When raises exceptions while dealing with streams
        /// Retruns the Binary data of the request image else returns NULL
        /// </summary>
        public  byte[] GetFileBinaryData(String resourceName)
        {
            byte[] binaryData = null;
            Stream stream = GetFileStream(resourceName);
            if (stream == null)
            {
                _Log.Error(String.Format("DPIPackage::GetFileBinaryData: Failed to get Stream object for the resource {0}",resourceName), LogType.Application);
                return binaryData;
            }

            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read = 0;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                binaryData = ms.ToArray();
                ms.Close();
                stream.Close();
                stream.Dispose();
            }
            return binaryData;
        }

        /// <summary>
        /// Description : Returns the application path
        /// Caller : LoadAppearance
        /// CallPath :
        /// LoadAppearance --> DPIPackage::AppplicationPath
        /// API Call Path :
        /// N/A
        /// Returns the Application Path
        /// </summary>
        public String AppplicationPath
        {
            get
            {
                return _PackageInfo.Path;
            }
        }

        /// <summary>
        /// Description : Gets the full qualified assembly name
        /// Caller :
        /// CallPath :
        /// ONP Module --> ConnectivityManager::CreateDevice --> FeatureNode::Initialize --> FeatureNode::CreateFeature --> FeatureBase::LoadFeatureMetaData
        /// --> FeatureBase::CreateIFeatureMMHandler(DPIPackage::GetAssemblyFullname)
        /// API Callers :
        /// N/A
        /// Returns fully qualified assembly name if its found in the map else return EMPTY String
        /// </summary>
        public string GetAssemblyFullName(string assemblyName)
        {
            if (!_DependentAssembliesMap.ContainsKey(assemblyName))
            {
                _Log.Error(String.Format("DPIPackage::GetAssemblyFullName: Full name is not found for the assembly {0}",assemblyName), LogType.Application);
                return String.Empty;
            }

            return _DependentAssembliesMap[assemblyName];
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Description : Load the Dependent assemblies as specifed in Settings.XML
        /// Caller  : DPIManager
        /// CallPath :
        /// DPIManager::LoadPackages --> DPIManager::AddPackage --> DPIPackage::Load --> DPIPackage::LoadPackageAssembly
        /// API Calls :
        /// DPIPackage::LoadPackageAssembly --> DPIPackage::GetFileContent, StringReader ctor,log all errors to Application log file
        /// bool
        /// </summary>
        private bool LoadDependentAssemblies()
        {
            String settingsFileName = "Settings.xml";
            String settingsFileContent = GetFileContent(settingsFileName);
            if (String.IsNullOrEmpty(settingsFileContent))
            {
                _Log.Error(String.Format("DPIPackage::LoadDependentAssemblies: Failed to load the dependent assemblies. Unable to read the resource {0}", settingsFileName), LogType.Application);
                return false;
            }

            try
            {
                StringReader stringReader = new StringReader(settingsFileContent);
                XDocument packageConfigXml = XDocument.Load(stringReader);
                IEnumerable<XElement> elements = packageConfigXml.Descendants("appSettings");
                if (elements == null)
                {
                    _Log.Debug("DPIPackage::LoadDependentAssemblies: No dependency assemblies are found in Settings.xml", LogType.Application);
                    return false;
                }
                
                foreach (XElement node in elements.Descendants())
                {
                    if (node == null)
                    {
                        continue;
                    }
                    IEnumerable<XAttribute> eleAttributes = node.Attributes();

                    if (eleAttributes == null)
                    {
                        continue;
                    }

                    XAttribute key = eleAttributes.Where(A => A.Name == "key").FirstOrDefault();
                    XAttribute value = eleAttributes.Where(A => A.Name == "value").FirstOrDefault();
                    

                    if (key == null || value == null)
                    {
                        continue;
                    }
                    String dependencyAssemblyName = key.Value;
                    String dependencyAssemblyFullName = value.Value;
                    _DependentAssembliesMap.Add(dependencyAssemblyName, dependencyAssemblyFullName);
                    _Log.Debug(String.Format("DPIPackage::LoadDependentAssemblies: Assembly Name ={0} Full Name ={1}", dependencyAssemblyName, dependencyAssemblyFullName), LogType.Application);
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("DPIPackage::LoadDependentAssemblies: Exception occured while loading dependent Assembly", ex,LogType.Application);
                return false;
            }   
            return true;
        }

        /// <summary>
        /// Description : Load the package assembly
        /// CallPath :
        /// DPIManager::LoadPackages --> DPIManager::AddPackage --> DPIPackage::Load --> DPIPackage::LoadPackageAssembly
        /// API Calls :
        /// Assembly::LoadFrom --> Validates Publick Key tokens & file exists, log all errors to Application log file
        /// Retruns the true/false
        /// </summary>
        private bool LoadPackageAssembly()
        {
            String packageAssemblyPath = String.Format(@"{0}\{1}.dll", _PackageInfo.Path, _PackageInfo.Name);
            if (!File.Exists(packageAssemblyPath))
            {
                _Log.Error(String.Format("DPIPackage::LoadPackageAssembly: File not found in the path {0}", packageAssemblyPath),LogType.Application);
                return false;
            }

            AssemblyName assemblyName = null;
            try
            {
                assemblyName = AssemblyName.GetAssemblyName(packageAssemblyPath);
            }
            catch (Exception ex)
            {
                _Log.Error(String.Format("DPIPackage::LoadPackageAssembly: Package Assembly load failed. Unable to get Package Assembly Information. Exception details {0} ",ex.Message), LogType.Application);
                return false;
            }

            if (assemblyName == null)
            {
                _Log.Error("DPIPackage::LoadPackageAssembly: Package Assembly load failed. Unable to get Package Assembly Information.",LogType.Application);
                return false;
            }

            Byte[] publicToken = assemblyName.GetPublicKeyToken();
            String hexValue = BitConverter.ToString(publicToken);
            hexValue = hexValue.Replace("-", string.Empty);

            if (hexValue.ToLower() != _PackageInfo.PublicKeyToken.ToLower())
            {
                _Log.Error("Config Assembly : Public Key Tokens are not matching " + hexValue + " AND " + _PackageInfo.PublicKeyToken, LogType.Application);
                return false;
            }

            try
            {
                _PackageAssembly = Assembly.LoadFrom(packageAssemblyPath);
            }
            catch (Exception ex)
            {
                _Log.Error(String.Format("DPIPackage::LoadPackageAssembly: Pac kage Assembly load failed. Unable to load package assembly. Exception details {0} ", ex.Message), LogType.Application);
                return false;
            }
            _Log.Debug("DPIPackage::LoadPackageAssembly: Package Assembly loaded sucessfully ",LogType.Application);
            return true;
        }

        #endregion
    }//DPIPackage
}
