using System;
using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Util;

namespace DPI.DTM
{
    /// <summary>
    /// A group of the print report built from a print definition of the FDA print section: its
    /// print items and its sub-groups (a sub-group with includeIf only when the device's features
    /// match).
    /// </summary>
    public class PrintGroup
    {
        #region Members
        private ConfigurationElement _Definition;
        private DeviceDTMBase _Dtm;
        private ILogger _Log;
        private List<IPrintItem> _Items = new List<IPrintItem>();
        private List<PrintGroup> _Groups = new List<PrintGroup>();
        #endregion

        public PrintGroup(PrintDefinition printDefinition, DeviceDTMBase dtm, ILogger logger)
            : this((ConfigurationElement)printDefinition, dtm, logger)
        {
        }

        private PrintGroup(ConfigurationElement definition, DeviceDTMBase dtm, ILogger logger)
        {
            _Definition = definition;
            _Dtm = dtm;
            _Log = logger;
        }

        #region Properties
        public string Name { get; private set; }
        public string Label { get; private set; }
        public List<IPrintItem> Items { get { return _Items; } }
        public List<PrintGroup> Groups { get { return _Groups; } }
        #endregion

        /// <summary>
        /// Builds the group from its definition; null without a definition or DTM.
        /// </summary>
        public PrintGroup GetPrintGroup()
        {
            if (_Definition == null || _Dtm == null || _Dtm.OnlineDevice == null)
            {
                _Log.Error("PrintGroup :: GetPrintGroup : No print definition or device", LogType.FILE);
                return null;
            }

            Name = _Definition.Name;
            Label = _Dtm.GetLocalizedString(_Definition.Label);
            foreach (IConfigurationElement child in _Definition.Children)
            {
                PrintGroupDefinition groupDefinition = child as PrintGroupDefinition;
                if (groupDefinition != null)
                {
                    if (string.IsNullOrEmpty(groupDefinition.IncludeIf) || _Dtm.OnlineDevice.IsFeatureSetMatch(groupDefinition.IncludeIf))
                    {
                        _Groups.Add(new PrintGroup(groupDefinition, _Dtm, _Log).GetPrintGroup());
                    }
                    continue;
                }

                PrintItemDefinition itemDefinition = child as PrintItemDefinition;
                IPrintItem item = itemDefinition == null ? null : CreatePrintItem(itemDefinition);
                if (item != null)
                {
                    _Items.Add(item);
                }
            }
            return this;
        }

        /// <summary>
        /// The item's type names the print item class ("Namespace.Class, Assembly"); without a type
        /// the item is a SimplePrintItem.
        /// </summary>
        private IPrintItem CreatePrintItem(PrintItemDefinition definition)
        {
            if (string.IsNullOrEmpty(definition.Type))
            {
                return new SimplePrintItem(definition.Name, _Dtm, _Log);
            }

            Type itemType = _Dtm.OnlineDevice.TypeLoader.LoadType(definition.Type);
            if (itemType == null)
            {
                _Log.Error(string.Format("PrintGroup :: CreatePrintItem : Failed to load the print item type {0}", definition.Type), LogType.FILE);
                return null;
            }
            return Activator.CreateInstance(itemType, definition.Name, _Dtm, _Log) as IPrintItem;
        }
    }
}
