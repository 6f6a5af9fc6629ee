/*
 * Fills in the display-language choices of a widget when it is activated. It finds the
 * display-language enumeration in the device configuration, reads the selected code and six
 * language labels from the device asynchronously, and copies each returned label onto the matching
 * enumeration entry. It then makes the widget's DisplayLanguage item rebuild its choices and
 * select the code it read. The callback captures the enumeration found before the read, so the
 * labels land on that same configuration object. Nothing is written back to the device.
 */
using System;
using System.Windows.Threading;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device4000BL
{
    public class DisplayLanguageMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public DisplayLanguageMediator(string name, IWidgetController configuration, ILogger logger)
            : base(name, configuration, logger)
        {

        }

        public override void OnWidgetActivate()
        {
            // The variable's Enum property names the enumeration whose entries become the language
            // choices. If either lookup fails, the method logs and returns without starting a
            // read, so the widget keeps whatever choices it already had.
            VariableDefinition displayLangDef = _Device.FDADeviceConfiguration.GetVariableDefinition("DisplayLanguage");
            if (displayLangDef == null)
            {
                _Log.Error("DisplayLanguageMediator :: OnWidgetActivate : displayLangDef is null");
                return;
            }

            EnumerationDefinition enumerationDef = _Device.FDADeviceConfiguration.GetEnumeration(displayLangDef.Enum);
            if (enumerationDef == null)
            {
                _Log.Error("DisplayLanguageMediator :: OnWidgetActivate : enumerationDef is null");
                return;
            }

            // Seven variables go in one read: the selected code, plus label slots with suffixes 0
            // to 5. Each slot is matched by position to Children[0] to Children[5] of the
            // enumeration below.
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("DisplayLanguage"));
            itemCollection.Add(new Item("languageISO_CODE_0"));
            itemCollection.Add(new Item("languageISO_CODE_1"));
            itemCollection.Add(new Item("languageISO_CODE_2"));
            itemCollection.Add(new Item("languageISO_CODE_3"));
            itemCollection.Add(new Item("languageISO_CODE_4"));
            itemCollection.Add(new Item("languageISO_CODE_5"));

            // The lambda runs when the read completes. OnWidgetActivate itself returns right after
            // issuing the request and does not wait for it.
            _Device.ReadAsync(new OperationContext { Priority = SOLRELIO.Core.Priorities.Driver }, itemCollection, readResponse =>
            {
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("DisplayLanguageMediator :: OnWidgetActivate : readResponse or readResponse.ResultCollection is Null.");
                    return;
                }

                // The controller is needed only at the end, to find the widget item. Checking it
                // here, before any label is touched, means a missing controller leaves the
                // enumeration unchanged.
                if (_WidgetController == null)
                {
                    _Log.Error("DisplayLanguageMediator :: OnWidgetActivate : _WidgetController is Null.");
                    return;
                }

                if (readResponse != null && readResponse.ResultCollection != null)
                {
                    // Children is indexed directly from 0 to 5, so the enumeration needs at least
                    // six children. A slot that is absent from the response, has a null value, or
                    // whose child is not an EnumItemDefinition keeps its configured label. For
                    // example, if only slot 2 returns "de", only Children[2].Label changes.
                    EnumItemDefinition enum0 = enumerationDef.Children[0] as EnumItemDefinition;
                    if (readResponse.ResultCollection.Contains("languageISO_CODE_0") && readResponse.ResultCollection["languageISO_CODE_0"].Value != null && enum0 != null)
                    {
                        enum0.Label = readResponse.ResultCollection["languageISO_CODE_0"].Value.ToString();
                    }
                    EnumItemDefinition enum1 = enumerationDef.Children[1] as EnumItemDefinition;
                    if (readResponse.ResultCollection.Contains("languageISO_CODE_1") && readResponse.ResultCollection["languageISO_CODE_1"].Value != null && enum1 != null)
                    {
                        enum1.Label = readResponse.ResultCollection["languageISO_CODE_1"].Value.ToString();
                    }
                    EnumItemDefinition enum2 = enumerationDef.Children[2] as EnumItemDefinition;
                    if (readResponse.ResultCollection.Contains("languageISO_CODE_2") && readResponse.ResultCollection["languageISO_CODE_2"].Value != null && enum2 != null)
                    {
                        enum2.Label = readResponse.ResultCollection["languageISO_CODE_2"].Value.ToString();
                    }
                    EnumItemDefinition enum3 = enumerationDef.Children[3] as EnumItemDefinition;
                    if (readResponse.ResultCollection.Contains("languageISO_CODE_3") && readResponse.ResultCollection["languageISO_CODE_3"].Value != null && enum3 != null)
                    {
                        enum3.Label = readResponse.ResultCollection["languageISO_CODE_3"].Value.ToString();
                    }
                    EnumItemDefinition enum4 = enumerationDef.Children[4] as EnumItemDefinition;
                    if (readResponse.ResultCollection.Contains("languageISO_CODE_4") && readResponse.ResultCollection["languageISO_CODE_4"].Value != null && enum4 != null)
                    {
                        enum4.Label = readResponse.ResultCollection["languageISO_CODE_4"].Value.ToString();
                    }
                    EnumItemDefinition enum5 = enumerationDef.Children[5] as EnumItemDefinition;
                    if (readResponse.ResultCollection.Contains("languageISO_CODE_5") && readResponse.ResultCollection["languageISO_CODE_5"].Value != null && enum5 != null)
                    {
                        enum5.Label = readResponse.ResultCollection["languageISO_CODE_5"].Value.ToString();
                    }
                }

                // displayCode ends as 0 when the code is absent, null or not integer text, because
                // TryParse writes 0 on failure. So a value "3" selects 3, while "abc" selects 0.
                int displayCode = 0;
                if (readResponse.ResultCollection.Contains("DisplayLanguage") && readResponse.ResultCollection["DisplayLanguage"].Value != null)
                {
                    Int32.TryParse(readResponse.ResultCollection["DisplayLanguage"].Value.ToString(), out displayCode);
                }

                EnumDataItem displayLanguage = _WidgetController.GetItem("DisplayLanguage") as EnumDataItem;
                // Dispatcher.CurrentDispatcher belongs to the thread running the read callback, so
                // Invoke runs this delegate synchronously on that same thread.
                Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                {
                    if (displayLanguage != null)
                    {
                        // The order is clear, refresh, then set. This way the labels just written
                        // into the enumeration are loaded into the item before the code is applied
                        // to the rebuilt list.
                        displayLanguage.RemoveAllEnumItems();
                        displayLanguage.RefreshEnumItems();
                        displayLanguage.SetValue(displayCode);
                    }
                }));

            });
        }


        /// <summary>
        /// The explicit interface members forward to the base class Name and Dispose.
        /// </summary>
        string IWidgetMediator.Name
        {
            get { return base.Name; }
        }

        void IDisposable.Dispose()
        {
            base.Dispose();
        }
    }
}
