/*
 * Loads further configuration files named by include elements, each through the owning
 * configuration's Load.
 */
using SOLRELIO.Util;

namespace SOLRELIO.Configuration
{
	public class IncludeSection: Section
	{

		#region constructor
		public IncludeSection(string name, IConfiguration configuration, ILogger logger ) : base (name, configuration, logger)
		{
			
		}
		#endregion
		#region  public methods

		public override void Process(ConfigXmlReader configXmlReader)
		{
			Guard.ArgumentNotNull(configXmlReader, "configXmlReader");
			if (configXmlReader == null)
			{
				_Log.Error ("IncludeSection :: Process : Failed to process, Argument is null", LogType.Application);
				return;
			}
			
			if(_Configuration != null)
			{
				while (configXmlReader.Read())
				{
					if (configXmlReader.IsStartElement())
					{
						if (configXmlReader.Name == "include")
						{
							// Each include's path attribute goes to Load, which ignores empty
							// paths and files already loaded, and processes the included file
							// before this reader moves on.
							string path = configXmlReader.GetAttribute("path");
							_Configuration.Load(path);
						}
					}

				}

			}
			else
			{
				_Log.Error ("IncludeSection :: Process : _Configuration is null, Failed to load the Section." , LogType.Application);
			}
		}
		#endregion
	}
}
