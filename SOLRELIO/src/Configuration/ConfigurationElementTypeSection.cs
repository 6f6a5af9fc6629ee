/*
 * Reads a type section of the configuration, in which each add element with typeof="type" declares
 * an element type definition. The element's XML attributes are copied onto the definition's
 * properties, and its Type is loaded through the configuration's type loader. Process registers
 * this section in the configuration when no section of its name exists, records its XML depth and
 * then reads the definitions. Definitions nest by XML depth: each becomes a child of the nearest
 * earlier element that is shallower, replacing any child of the same name.
 */
using System;


using SOLRELIO.Util;

namespace SOLRELIO.Configuration
{
	public class ConfigurationElementTypeSection : Section
	{
		#region constructor

		public ConfigurationElementTypeSection(string name,IConfiguration configuration, ILogger logger) : base(name, configuration, logger)
		{
			 _Log = logger;
		}

		#endregion

		#region private methods

		/// <summary>
		/// parentConfigElement starts as the section and then tracks the last definition added, so
		/// depth decides nesting. Example: with the section at depth 1, an add at depth 2 goes
		/// under the section, a following add at depth 3 goes under that one, and a later add at
		/// depth 2 climbs past both back to the section.
		/// </summary>
		private void ProcessDataItems (IConfigurationElement parentConfigElement, ConfigXmlReader configXmlReader)
		{
			Guard.ArgumentNotNull(parentConfigElement, "parentConfigElement");
			Guard.ArgumentNotNull(configXmlReader, "configXmlReader");

			if(parentConfigElement == null || configXmlReader == null)
			{
				_Log.Error ("ConfigurationElementTypeSection :: ProcessDataItems : Failed to process data Items, argument is null", LogType.Application);
				return;
			}

			while (configXmlReader.Read())
			{
				if (configXmlReader.IsStartElement ())
				{
					if(configXmlReader.Name == "add")
					{
						//check whether its a type 
						string elementName = configXmlReader.GetAttribute("typeof");
						// Add elements with any other typeof are logged and skipped, and reading
						// continues.
						if (!"type".Equals (elementName)){
							_Log.Error(string.Format(  "ConfigurationElementTypeSection :: ProcessDataItems : Failed to process the data item for the type {0} " , elementName ), LogType.Application);
							continue;	
						}
						//The confuration type section will have element type definitions
						//which are only to inform the proccessor to load the appropriate 
						//configurationelement/section/dataitem  class
						ElementTypeDefinition typeElement = new ElementTypeDefinition();
						typeElement.Parent = parentConfigElement;

						//Since the configxml reader cannot understand the custom attributes
						//We use the reflection here to resolve the same into corresponding properties

						Type t = typeElement.GetType();
						
						if( t != null)
						{
							// Each public property marked with ConfigXMLFieldAttribute takes the
							// XML attribute named by that attribute; missing or empty attributes
							// leave the property unchanged, and values are assigned as strings.
							System.Reflection.PropertyInfo[] propertyInfoCollection = t.GetProperties();
							
							if(propertyInfoCollection != null)
							{
								foreach(System.Reflection.PropertyInfo pInfo in propertyInfoCollection)
								{
									Object [] customAttrs = pInfo.GetCustomAttributes (typeof (ConfigXMLFieldAttribute) , false);
									ConfigXMLFieldAttribute[] attrs = customAttrs as ConfigXMLFieldAttribute[];
									if(attrs != null && attrs.Length > 0)
									{

										string customFieldName = attrs[0].Name;
										string attribValue = configXmlReader.GetAttribute(customFieldName);

										if (!string.IsNullOrEmpty(attribValue))
										{
											//Assign the value to the property
											pInfo.SetValue(typeElement, attribValue, null);
										}
									}
								}
							}
						}

						if(_Configuration != null && _Configuration.TypeLoader != null)
						{
							typeElement.TargetType = _Configuration.TypeLoader.LoadType ( typeElement.Type);
						}
						else
						{
							_Log.Error (string.Format ("ConfigurationElementTypeSection::ProcessDataItems: Failed to set target type for the data item {0}. Configuration or Typeloader are null",typeElement.Name), LogType.Application);
							
						}

						//Defines the depth of the elementType
						typeElement.Depth = configXmlReader.Depth;

						// Climbs to the nearest ancestor whose depth is smaller than this
						// definition's.
						while (parentConfigElement != null && parentConfigElement.Depth >= typeElement.Depth)
						{
							parentConfigElement = parentConfigElement.Parent;
						}

						// With no shallower ancestor, the rest of the XML is left unprocessed.
						if (parentConfigElement == null)
						{
							_Log.Error (string.Format ("ConfigurationElementTypeSection::ProcessDataItems: Failed to find parent element for the data item {0}", typeElement.Name), LogType.Application);
							return;
						}

						// Removing first means a later definition with the same name replaces the
						// earlier one.
						if (parentConfigElement.ContainsElement(typeElement.Name))
						{
							parentConfigElement.RemoveElement (typeElement.Name);
						}

						bool resultAdd = parentConfigElement.AddElement(typeElement);
						
						parentConfigElement = typeElement;
					}
				}
				
			}	

		}
		#endregion

		#region  public methods

		/// <summary>
		/// Logs and returns without reading when the reader or the configuration is missing.
		/// </summary>
		public override void Process(ConfigXmlReader configXmlReader)
		{
			Guard.ArgumentNotNull(configXmlReader, "configXmlReader");
			Section systemSection = null;
			if (configXmlReader == null)
			{
				_Log.Error ("ConfigurationElementTypeSection :: Process : Failed to process, argument is null", LogType.Application);
				return;
			}
			
			if (_Configuration == null)
			{
				_Log.Error ("ConfigurationElementTypeSection :: Process : Failed to process the file, Configuration is null", LogType.Application);
				return;
			}
			
			if (_Configuration.HasSection(this.Name))
			{
				systemSection = _Configuration.GetSection(this.Name);
			}
			else
			{
				systemSection = this;
				bool result = _Configuration.AddSection (systemSection);
				if (false == result)
				{
					_Log.Error (string.Format ("ConfigurationElementTypeSection :: Process : Failed to add section {0} to configuration",systemSection.Name), LogType.Application);
				}
			}	
			// Giving the section the reader's depth makes the climb in ProcessDataItems stop at
			// this section for its direct children.
			this.Depth = configXmlReader.Depth;
			ProcessDataItems(this, configXmlReader);
		}

		#endregion
	}
}
