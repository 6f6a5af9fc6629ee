/*
 * Answers lookups against a device configuration read through the base Configuration's GetSection,
 * where each named section holds child elements. GetVariableDefinition is the hub:
 * GetExportVariableDefinition, GetUnitText and GetEnumLabel first resolve a variable there, then
 * follow its export entry, unit or enumeration name into the export or enumeration sections.
 * Upload and download lookups turn a section's children into bare named items. Failures are logged
 * and answered with an empty collection, an empty string or null rather than an exception.
 */
using System;
using System.Linq;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Configuration;
using System.Collections.Generic;

namespace SOLRELIO.Common
{
    public class FDADeviceConfiguration : SOLRELIO.Configuration.Configuration
    {
        /// <summary>
        /// Section names handed to GetSection; each lookup below reads exactly one of them.
        /// </summary>
        private readonly string _EnumerationSection = "enumerationSection";
        private readonly string _VariableSection = "variableSection";
        private readonly string _UploadSection = "uploadSection";
        private readonly string _DownloadSection = "downloadSection";
        private readonly string _ExportSection = "exportSection";
        private readonly string _PrintSection = "printSection";

        public FDADeviceConfiguration (ITypeLoader typeLoader, ILogger logger)
        :base (typeLoader, logger)
        {
            // Every lookup reports its failures through _Log, which is set here from the logger
            // also given to the base.
            _Log = logger;
        }

        /// <summary>
        /// Builds one Item per non-null child of the upload section, carrying only the child's
        /// Name. Null children are skipped, and a missing section yields an empty collection after
        /// an error is logged.
        /// </summary>
        public ItemCollection GetUploadItemCollection ()
        {
            var items = new SOLRELIO.Data.ItemCollection ();
            var configSection = GetSection (_UploadSection);
            if (configSection == null) {
                _Log.Error ("FDADeviceConfiguration::GetUploadItems: Unable to get uploadItems,upload section is not defined in FDA Configuration xml",LogType.Application);
                return items;
            }

            foreach (SOLRELIO.Configuration.ConfigurationElement child in configSection.Children) {
                if (child != null) {
                    items.Add (new SOLRELIO.Data.Item{ Name = child.Name });
                }
            }
            return items;
        }

        /// <summary>
        /// Does the same as the upload lookup for the download section: each non-null child becomes
        /// an Item with just its Name, and a missing section gives an empty collection.
        /// </summary>
        public ItemCollection GetDownloadItemCollection ()
        {
            var items = new SOLRELIO.Data.ItemCollection ();
            var configSection = GetSection (_DownloadSection);
            if (configSection == null) {
                _Log.Error ("FDADeviceConfiguration::GetDownloadItems: Failed to get the items for Download, downloadSection is not defined is not defined in FDA Configuration xml",LogType.Application);
                return items;
            }
            foreach (SOLRELIO.Configuration.ConfigurationElement child in configSection.Children) {
                if (child != null) {
                    items.Add (new SOLRELIO.Data.Item{ Name = child.Name });
                }
            }
            return items;
        }

        /// <summary>
        /// Keeps only children that are ExportItemDefinition, in section order, and drops other
        /// element types without a log entry. The list is never null; it is empty when the section
        /// is missing.
        /// </summary>
        public List<ExportItemDefinition> GetExportItems ()
        {
            var exportItems = new List<ExportItemDefinition> ();
            var configSection = GetSection (_ExportSection);
            if (configSection == null) {
                _Log.Error ("FDADeviceConfiguration::GetExportItems: Unable to get exportItems,exportSection is not defined",LogType.Application);
                return exportItems;
            }

            foreach (var child in configSection.Children) {
                if (child != null && child is ExportItemDefinition) {
                    var exportDefn = (child as ExportItemDefinition);
                    exportItems.Add (exportDefn);
                }
            }
            return exportItems;
        }

        /// <summary>
        /// Compares id with the text of each export item's ID, takes the first match and resolves
        /// that item's Name in the variable section. For id "7", an export entry with ID 7 and Name
        /// "Pressure" returns the variable definition named "Pressure". No match returns null
        /// without logging.
        /// </summary>
        public VariableDefinition GetExportVariableDefinition (string id)
        {
            VariableDefinition itemDefn = null;
            var exportItems = GetExportItems ();
            if (exportItems == null) {
                _Log.Error (string.Format ("FDADeviceConfiguration::GetExportVariableDefinition: Failed to get ExportVariableDefinition for the Id {0}", id),LogType.Application);
                return itemDefn;
            }

            var exportDefn = exportItems.Where (E => E.ID.ToString () == id).FirstOrDefault ();
            if (exportDefn == null) {
                return itemDefn;
            }

            itemDefn = GetVariableDefinition (exportDefn.Name);
            return itemDefn;
        }

        /// <summary>
        /// Returns the first PrintDefinition child whose ID equals groupName exactly, using an
        /// ordinal string comparison, and ignores children of other types. A missing section,
        /// missing children or no match each log an error and return null.
        /// </summary>
        public PrintDefinition GetPrintMenuDefinition (string groupName) {
            PrintDefinition printGroupDefn = null;
            var configSection = GetSection (_PrintSection);
            if (configSection == null || configSection.Children == null) {
                _Log.Error (string.Format ("FDADeviceConfiguration::GetPrintMenuDefinition: Failed to get Get PrintMenuDefinition for the Name {0}, unable to get print section", groupName),LogType.Application);
                return printGroupDefn;
            }
            
            printGroupDefn = (from g in configSection.Children where g is PrintDefinition && (g as PrintDefinition).ID == groupName select g).FirstOrDefault () as PrintDefinition;
            if (printGroupDefn == null) {
                _Log.Error (string.Format ("FDADeviceConfiguration::GetPrintMenuDefinition: Unable to get Print Group Definition for the Name {0}, returning null", groupName),LogType.Application);
            }
            return printGroupDefn;
        }

        /// <summary>
        /// Resolves unit text in two hops. The item's definition names a unit variable through
        /// Unit, and that unit variable either carries fixed text or points at an enumeration
        /// looked up by unitCode. An empty name, a missing item or unit, or a unit that is neither
        /// fixed nor an enum with an enumeration name gives an empty string.
        /// </summary>
        public string GetUnitText (string name, int unitCode)
        {
            string unitText = string.Empty;
            if (string.IsNullOrEmpty (name)) {
                _Log.Error ("FDADeviceConfiguration :: GetUnitText : Failed to get unit Text, Item name is empty",LogType.Application);
                return unitText; 
            }

            var itemDefn = GetVariableDefinition (name);
            if (itemDefn == null || string.IsNullOrEmpty(itemDefn.Unit)) {
                _Log.Error (string.Format ("FDADeviceConfiguration :: GetUnitDefinitionForItem : Failed to get Unit Defintion for {0}, DataItemDefinition is null", name),LogType.Application);
                return unitText; 
            }

            var unitDefn = GetVariableDefinition (itemDefn.Unit);
            if (unitDefn == null) {
                return unitText;
            }

            // A FixedUnitVariable ignores unitCode and returns its own Value. Any other TypeOf
            // must be an EnumVariableDefinition to go further.
            if (unitDefn.TypeOf == "FixedUnitVariable") {
                unitText = unitDefn.Value;
            } else {
                var enumUnitDefn = unitDefn as EnumVariableDefinition;
                if (enumUnitDefn == null || string.IsNullOrEmpty (enumUnitDefn.Enum)) {
                    return unitText;
                }

                var enumDefn = GetEnumeration (enumUnitDefn.Enum);
                if (enumDefn != null) {
                    // Each enum item's Value is parsed as an int, and the first one equal to
                    // unitCode supplies the label. For unitCode 2, items valued "1" and "2" give
                    // the label of the second. A Value that fails to parse counts as 0.
                    int value = 0;
                    foreach (EnumItemDefinition unitEnumItem in enumDefn.Children) {
                        value = 0;
                        int.TryParse (unitEnumItem.Value, out value);
                        if (value == unitCode) {
                            unitText = unitEnumItem.Label;
                            break;
                        }
                    }
                }
            }
            return unitText;
        }
            
        /// <summary>
        /// Looks name up in the enumeration section. A failed lookup logs and returns null. An
        /// element found there that is not an EnumerationDefinition also yields null, but without a
        /// log entry.
        /// </summary>
        public EnumerationDefinition GetEnumeration (string name)
        {
            if (string.IsNullOrEmpty (name)) {
                _Log.Error ("FDADeviceConfiguration :: GetEnumeration : Failed to get an Enumeration, Argument is null",LogType.Application);
                return null;
            }

            var configSection = GetSection (_EnumerationSection);
            if (configSection == null) {
                _Log.Error (string.Format ("FDADeviceConfiguration :: GetEnumeration : Failed to get an Enumeration {0}, EnumerationSection is null",name),LogType.Application);
                return null;
            }

            var defn = configSection.GetElement(name);
            if (defn == null) {
                _Log.Error (string.Format ("FDADeviceConfiguration :: GetEnumeration : Failed to get an Enumeration {0} from enumeration Section",name),LogType.Application);
                return null;
            }

            return defn as EnumerationDefinition;
        }
    
        /// <summary>
        /// Follows itemName to its variable definition, and that definition's Enum name to an
        /// enumeration. It then returns the Label of the first item whose Value equals value as
        /// exact text, so "1" and "01" differ. Any break in the chain yields an empty string.
        /// </summary>
        public string GetEnumLabel (string itemName, string value)
        {
            string strLabel = string.Empty;
            if (string.IsNullOrEmpty (itemName) || string.IsNullOrEmpty(value)) { 
                _Log.Error ("FDADeviceConfiguration :: GetEnumLabel : Failed to get Enum Label : ItemName and value is null",LogType.Application);
                return strLabel;
            }

            var defintion = GetVariableDefinition (itemName);
            if (defintion != null && !string.IsNullOrEmpty (defintion.Enum)) {
                var enumDefn = GetEnumeration (defintion.Enum);
                if (enumDefn != null && enumDefn.Children != null) {
                    foreach (EnumItemDefinition child in enumDefn.Children) {
                        if (child.Value == value) {
                            strLabel = child.Label;
                            break;
                        }
                    }
                }
            }
            return strLabel;
        }

        /// <summary>
        /// Reads the same enumeration section as GetEnumeration and differs only in the type the
        /// found element is cast to. A name whose element is of the other type gives null without
        /// logging.
        /// </summary>
        public ConditionalEnumerationDefinition GetConditionalEnumeration (string name)
        {
            if (string.IsNullOrEmpty (name)) {
                _Log.Error ("FDADeviceConfiguration :: GetConditionalEnumeration : Failed to get Conditional Enumeration : Argument is null",LogType.Application);
                return null;
            }

            var configSection = GetSection (_EnumerationSection);
            if (configSection == null) {
                _Log.Error (string.Format ("FDADeviceConfiguration :: GetConditionalEnumeration : Failed to get Conditional Enumeration for {0}, EnumerationSection is null",name),LogType.Application);
                return null;
            }
            var defintion = configSection.GetElement(name);
            if (defintion == null) {
                _Log.Error (string.Format ("FDADeviceConfiguration :: GetConditionalEnumeration : Failed to get Conditional Enumeration for {0} from an Enumeration Section",name),LogType.Application);
                return null;
            }

            return defintion as ConditionalEnumerationDefinition;
        }
        
        /// <summary>
        /// Serves as the shared lookup for the export, unit and enum-label methods. It returns null
        /// for an empty name, a missing variable section, or an element that is absent or not a
        /// VariableDefinition; only the first two cases are logged.
        /// </summary>
        public VariableDefinition GetVariableDefinition (string name)
        {
            VariableDefinition retDefintion = null;
            if (string.IsNullOrEmpty (name)) {
                _Log.Error ("FDADeviceConfiguration :: GetVariableDefinition : Failed to get DataItem Tag: Argument is null",LogType.Application);
                return retDefintion;
            }

            var configSection = GetSection (_VariableSection);
            if (configSection != null) {
                retDefintion = configSection.GetElement(name) as VariableDefinition; 
            } else {
                _Log.Error (string.Format ("FDADeviceConfiguration :: GetVariableDefinition : Failed to get DataItem Tag for {0}, DataItemSection is null",name),LogType.Application);
            }
            return retDefintion;
        }
    }
}
