/*
 * Registers the configuration sections declared by section elements in the XML. Process reads
 * every node, and for each section element it first makes sure this section is registered under
 * its own name. Then, if no section has the element's name yet, it loads the element's type
 * through the configuration's type loader, constructs it with the name, configuration and logger,
 * and adds it. Errors are logged rather than thrown, and a missing configuration or an unloadable
 * type ends the pass early.
 */
namespace SOLRELIO.Configuration
{
    using System;
    using SOLRELIO.Util;

    /// <summary>
    /// Configuration Section that holds list of configuration section inside
    /// </summary>
    public class ConfigurationSection : Section
    {
        public ConfigurationSection(string name, IConfiguration configuration, ILogger logger):
            base(name, configuration, logger)
        {
            // Process writes all of its errors through _Log.
            this._Log = logger;
        }


        #region Override

        public override void Process(ConfigXmlReader configXmlReader)
        {
            Guard.ArgumentNotNull(configXmlReader, "configXmlReader");

            if (configXmlReader == null)
            {
                this._Log.Error("ConfigurationSection :: Process : Failed to process, argument is null", LogType.Application);
                return;
            }

            // Only start elements named section are acted on; every other node is read past.
            while (configXmlReader.Read())
            {
                if (configXmlReader.IsStartElement() && configXmlReader.Name == "section")
                {
                    string name = configXmlReader.GetAttribute("name");
                    string type = configXmlReader.GetAttribute("type");

                    Section newSection = null;

                    if (this._Configuration == null)
                    {
                        this._Log.Error("ConfigurationSection :: Process : Load Configuration is null", LogType.Application);
                        return;
                    }

                    //current configuration object
                    if (_Configuration.HasSection(Name))
                    {
                        // Name is this section's own name, not the name attribute just read, so
                        // once this section is registered every later section element takes this
                        // branch.
                        newSection = _Configuration.GetSection(Name);
                    }
                    else
                    {
                        //we are here that means this is the first configuration object to be created. all other configuration will get add as a section.
                        //add this to the list of configuration object, it will automatically assigned itself as the base configuration object
                        newSection = this;
                        bool addSection = _Configuration.AddSection(newSection);
                        if (addSection == false)
                        {
                            this._Log.Error(string.Format("ConfigurationSection :: Process : Failed to add section {0} to configuration", newSection.Name), LogType.Application);
                        }
                    }
                    
                    // A name that is already registered is skipped without a log, so when two
                    // section elements share a name only the first one is created.
                    if (_Configuration.HasSection(name) == false)
                    {
                        if (_Configuration.TypeLoader != null)
                        {
                            //load the type
                            Type loadType = _Configuration.TypeLoader.LoadType(type);
                            // Returning here also drops every section element that follows this
                            // one in the file.
                            if (loadType == null)
                            {
                                this._Log.Error(string.Format("ConfigurationSection :: Process : Failed to load Class Type for the Type {0}", type), LogType.Application);
                                return; //we just jump out, no point really in moving forward
                            }

                            // The loaded type needs a constructor that accepts the name,
                            // configuration and logger; an instance that is not a Section casts to
                            // null and is not added.
                            try
                            {
                                //get the instance of the class
                                Section tempSection = Activator.CreateInstance(loadType, name, _Configuration, this._Log) as Section;
                                if (tempSection != null)
                                {
                                    //now add this object to the configuration
                                    bool addSection = _Configuration.AddSection(tempSection);
                                    if (addSection == false)
                                    {
                                        this._Log.Error(string.Format("ConfigurationSection :: Process : Failed to add section {0} to configuration", tempSection.Name), LogType.Application);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                this._Log.Exception("Failed to create instance for section ", e, LogType.Application);
                            }
                        }
                        else
                        {
                            // Without a type loader, each section element logs this error and the
                            // loop moves on to the next node.
                            this._Log.Error(string.Format("ConfigurationSection :: Process : Failed to load type, Type loader is null for the Configuration {0}", this._Configuration), LogType.Application);
                        }
                    }
                }
            }
        }

        #endregion Override

    }
}
