/*
 * Holds the configuration as named sections and fills them from configuration files read through
 * the type loader's package. Load registers a configSections section if none exists. It then walks
 * the file's XML and passes each element named after a registered section to that section's
 * Process method, using a reader over the element's inner XML. Sections can extend the
 * configuration during this walk, for example by adding themselves with AddSection or by calling
 * Load for included files. Loaded resources are remembered, so loading the same name again does
 * nothing. GetConfigElementType resolves element type names through the section called
 * typeSection.
 */
using System;
using System.Xml;

using SOLRELIO.Util;
using System.Collections.Specialized;


namespace SOLRELIO.Configuration
{
	public class Configuration : ConfigurationElement, IConfiguration, IDisposable
	{
		/// <summary>
		/// Names of configuration files already loaded; Load consults it to skip repeats and
		/// Dispose clears it.
		/// </summary>
		protected StringCollection _LoadedConfigFilesCollection;
		protected ILogger _Log;
		protected ITypeLoader _TypeLoader;

		public ITypeLoader TypeLoader
		{
			get { return _TypeLoader; }
		
		}


		#region constructor
		public Configuration(ITypeLoader typeLoader, ILogger logger)
		{
			_Log = logger;
			_TypeLoader = typeLoader;
			_LoadedConfigFilesCollection = new  StringCollection();
		}
		#endregion

		#region public methods

		/// <summary>
		/// An empty or null name is logged and answered with false rather than thrown.
		/// </summary>
		public bool HasSection(string sectionName)
		{
			bool result = false;
			if (string.IsNullOrEmpty(sectionName))
			{
				_Log.Error (string.Format ("Configuration :: HasSection : Failed to check condition for section name {0}, Argument is null",sectionName), LogType.Application);
				return result;
			}
			result = ContainsElement(sectionName);

			return result;

		}
		/// <summary>
		/// Returns null for an empty name, an unknown name, or an element that is not a Section.
		/// </summary>
		public Section GetSection(string sectionName)
		{
			Section result = null;
			if (string.IsNullOrEmpty(sectionName))
			{
				_Log.Error (string.Format ("Configuration :: GetSection : Failed to get section for {0}, Argument is null",sectionName), LogType.Application);
				return result;
			}
			result = GetElement(sectionName) as Section;
			return result;
		}

		public bool AddSection(Section section)
		{
			Guard.ArgumentNotNull(section, "section");
			bool result = false;
			if (section == null)
			{
				_Log.Error (string.Format ("Configuration :: GetSection : Failed to add section for {0}, Argument is null",section.Name), LogType.Application);
				return result;
			}
			result = AddElement (section);
			return result;
		}

		public bool RemoveSection (Section section)
		{
			Guard.ArgumentNotNull(section, "section");
			bool result = false;
			if (section == null)
			{
				_Log.Error (string.Format ("Configuration :: RemoveSection : Failed to remove section for {0}, Argument is null",section.Name), LogType.Application);
				return result;
			}
			result = RemoveElement (section);
			return result;
		}

		public bool RemoveSection(string sectionName)
		{
			Guard.StringNotNullOrEmpty(sectionName, "sectionName");
			bool result = false;
			if (string.IsNullOrEmpty(sectionName))
			{
				_Log.Error (string.Format ("Configuration :: RemoveSection : Failed to remove section for {0}, Argument is null",sectionName), LogType.Application);
				return result;
			}
			result = RemoveElement (sectionName);
			return result;
		}
		/// <summary>
		/// Returns true both on success and when the resource was already loaded; returns false for
		/// an empty name, a missing type loader or package, or empty file content.
		/// </summary>
		public virtual bool Load(string configResource)
		{
			if (string.IsNullOrEmpty(configResource))
			{
				_Log.Error ("Configuration::Load: Load failed. Configuarion filename is Empty or null", LogType.Application);
				return false;
			}

			if (_LoadedConfigFilesCollection.Contains(configResource))
			{
				_Log.Debug(string.Format( "Configuration::Load: Load is failed since the configuration file {0} is already loaded ",configResource), LogType.Application);
				return true;
			}


			if (_TypeLoader == null || TypeLoader.Package == null)
			{
				_Log.Error(string.Format( "Configuration::Load: Load configuration file {0} is failed. typeloader or package objects are not set to an instance of an object." , configResource ) , LogType.Application);
				return false;
			}
			string content = _TypeLoader.Package.GetFileContent(configResource);
			if (string.IsNullOrEmpty(content))
			{
				_Log.Error(string.Format( "Configuration::Load: Load configuration file {0} is failed. Unable to get the file content from the package" , configResource ) , LogType.Application);
				return false;
			}
		
			int Depth = 0;
			
			
			_Log.Debug(string.Format("Configuration::Load: Begin loading the configuration file {0}" , configResource ) , LogType.Application);
			using (ConfigXmlReader configXmlReader = new ConfigXmlReader(content,configResource,Depth, _Log))
			{
				// Only elements named after a registered section are processed, so the
				// configSections section must exist before the loop for that element in the file
				// to be handled.
				if(false == HasSection("configSections"))
				{
					ConfigurationSection configSection = new ConfigurationSection("configSections", this, _Log);
					if (configSection != null)
					{
						bool result = AddSection (configSection);
						if(result == false)
						{
							_Log.Error (string.Format ("Configuration :: Load : Failed to add section {0} to configuration",configSection.Name), LogType.Application);
						}
					}
				}
				// When the reader already sits on the start tag of a registered section, the
				// condition enters the body without calling Read, so that tag is not stepped over;
				// otherwise Read advances, and the loop ends when Read finds no more nodes.
				while ((configXmlReader.IsStartElement() && HasSection(configXmlReader.Name)) || configXmlReader.Read())
				{
					if (configXmlReader.IsStartElement())
					{
						if (HasSection(configXmlReader.Name))
						{
							string nodeName = configXmlReader.Name;
							// The section sees only this element's inner XML, through a reader
							// that is created and disposed here.
							using (ConfigXmlReader configReader = configXmlReader.GetInnerXmlConfigReader())
							{
								if (configReader != null)
								{
									Section section = GetSection(nodeName);
									if (section != null)
									{
										section.Process(configReader);
									}
									
									else
									{
										_Log.Error( string.Format( "Configuration::Load: Failed to load section {0} for the configuration file {1}", nodeName, configResource ), LogType.Application);
									}
								}
								else
								{
									_Log.Error( string.Format( "Configuration::Load: Failed to load Config Xml Reader for the section {0}", nodeName ), LogType.Application);
								}

							}// Inner XML Config Reader
						}
					}
				}

				// Records the reader's Filename; the check at the start of Load compares later
				// resource names with these entries.
				_LoadedConfigFilesCollection.Add (configXmlReader.Filename);
			}//Outer Config Xml Reader

			
			
			_Log.Debug(string.Format("Configuration::Load: End loading the configuration file {0}" , configResource ) , LogType.Application);


			//Clear the content string
			content = null;

			//Force the framework to release unmanaged memory
			GC.Collect();
			
			return true;
		}

		/// <summary>
		/// Looks the name up in the section called typeSection and loads the type named by its
		/// TypeDefinition; returns null when that section is missing or has no such element.
		/// </summary>
		public Type GetConfigElementType(string elementName)
		{ 
			Type resultType = null;
			Guard.StringNotNullOrEmpty(elementName, "elementName");

			if (string.IsNullOrEmpty(elementName))
			{
				_Log.Error ("Configuration :: GetConfigElementType : Failed to get Configuration Element Type, Argument is null", LogType.Application);
			}
				
			Section typeSection = GetSection("typeSection");
			if (typeSection == null)
			{
				_Log.Error (string.Format ("Configuration :: GetConfigElementType : Failed to get Configuration Element Type, error getting typeSection for the elementName {0}",elementName ), LogType.Application);
				return resultType;
			}
			if (typeSection.ContainsElement(elementName))
			{
				TypeDefinition typedef = typeSection.GetElement(elementName) as TypeDefinition;
				
				resultType = TypeLoader.LoadType(typedef.Type);				
				
			}
			return resultType;
		}
		#region IDisposable
		/// <summary>
		/// Clears and drops the list of loaded files before the base class releases its own state.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (_LoadedConfigFilesCollection != null)
				{
					_LoadedConfigFilesCollection.Clear();
					_LoadedConfigFilesCollection = null;
				}

		
			}

			base.Dispose(disposing);
			}
		#endregion
		#endregion
	}

}
