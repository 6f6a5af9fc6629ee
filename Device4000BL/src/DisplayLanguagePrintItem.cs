/*
 * Produces the printable value of the display-language setting. Read finds the display-language
 * enumeration in the device configuration, reads the selected code and six language labels from
 * the device asynchronously, and writes each returned label into that enumeration. It then stores
 * the label for the selected code as this item's value. SetValue is called once per returned label
 * and once more for the code, so the value left behind is the last one set. The read's status is
 * kept in _Status and passed to the caller's callback after the response is handled.
 */
using System;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using DPI.DTM;
using SOLRELIO.Util;
using SOLRELIO.Configuration;

namespace Device4000BL
{
    public class DisplayLanguagePrintItem : PrintItem
    {
        public DisplayLanguagePrintItem(string name, DeviceDTMBase dtm, ILogger logger)
            : base(name, dtm, logger)
        {

        }

        /// <summary>
        /// If either configuration lookup fails, the method logs and returns without invoking
        /// callback. callback is invoked only from inside the read response.
        /// </summary>
        public override void Read(PrintItemReadDelegate callback)
        {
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

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("DisplayLanguage"));
            itemCollection.Add(new Item("languageISO_CODE_0"));
            itemCollection.Add(new Item("languageISO_CODE_1"));
            itemCollection.Add(new Item("languageISO_CODE_2"));
            itemCollection.Add(new Item("languageISO_CODE_3"));
            itemCollection.Add(new Item("languageISO_CODE_4"));
            itemCollection.Add(new Item("languageISO_CODE_5"));

            _Device.ReadAsync(new OperationContext { Priority = SOLRELIO.Core.Priorities.Driver }, itemCollection, readResponse =>
                {
                    // A null response or result collection is reported to the caller as
                    // StatusCode.Bad, and _Status is left unchanged.
                    if (readResponse == null || readResponse.ResultCollection == null)
                    {
                        _Log.Error("DisplayLanguageMediator :: OnWidgetActivate : readResponse or readResponse.ResultCollection is Null.");
                        callback(StatusCode.Bad);
                        return;
                    }

                    if (readResponse != null && readResponse.ResultCollection != null)
                    {
                        // Each label slot maps by position to Children[0] to Children[5], and each
                        // label applied also becomes the item's value. For example, if slots 0 and
                        // 3 return values, the value holds label 3 when this block ends.
                        EnumItemDefinition enum0 = enumerationDef.Children[0] as EnumItemDefinition;
                        if (readResponse.ResultCollection.Contains("languageISO_CODE_0") && readResponse.ResultCollection["languageISO_CODE_0"].Value != null && enum0 != null)
                        {
                            enum0.Label = readResponse.ResultCollection["languageISO_CODE_0"].Value.ToString();
                            base.SetValue(enum0.Label);
                        }
                        EnumItemDefinition enum1 = enumerationDef.Children[1] as EnumItemDefinition;
                        if (readResponse.ResultCollection.Contains("languageISO_CODE_1") && readResponse.ResultCollection["languageISO_CODE_1"].Value != null && enum1 != null)
                        {
                            enum1.Label = readResponse.ResultCollection["languageISO_CODE_1"].Value.ToString();
                            base.SetValue(enum1.Label);
                        }
                        EnumItemDefinition enum2 = enumerationDef.Children[2] as EnumItemDefinition;
                        if (readResponse.ResultCollection.Contains("languageISO_CODE_2") && readResponse.ResultCollection["languageISO_CODE_2"].Value != null && enum2 != null)
                        {
                            enum2.Label = readResponse.ResultCollection["languageISO_CODE_2"].Value.ToString();
                            base.SetValue(enum2.Label);
                        }
                        EnumItemDefinition enum3 = enumerationDef.Children[3] as EnumItemDefinition;
                        if (readResponse.ResultCollection.Contains("languageISO_CODE_3") && readResponse.ResultCollection["languageISO_CODE_3"].Value != null && enum3 != null)
                        {
                            enum3.Label = readResponse.ResultCollection["languageISO_CODE_3"].Value.ToString();
                            base.SetValue(enum3.Label);
                        }
                        EnumItemDefinition enum4 = enumerationDef.Children[4] as EnumItemDefinition;
                        if (readResponse.ResultCollection.Contains("languageISO_CODE_4") && readResponse.ResultCollection["languageISO_CODE_4"].Value != null && enum4 != null)
                        {
                            enum4.Label = readResponse.ResultCollection["languageISO_CODE_4"].Value.ToString();
                            base.SetValue(enum4.Label);
                        }
                        EnumItemDefinition enum5 = enumerationDef.Children[5] as EnumItemDefinition;
                        if (readResponse.ResultCollection.Contains("languageISO_CODE_5") && readResponse.ResultCollection["languageISO_CODE_5"].Value != null && enum5 != null)
                        {
                            enum5.Label = readResponse.ResultCollection["languageISO_CODE_5"].Value.ToString();
                            base.SetValue(enum5.Label);
                        }
                    }

                    // If DisplayLanguage is absent or null, the value stays at the last label set
                    // above. Otherwise a failed parse gives 0, and GetEnumLabel is asked for the
                    // code as text; for example, a value "2" looks up "2". This runs after the
                    // labels above were rewritten.
                    int displayCode= 0;
                    if (readResponse.ResultCollection.Contains("DisplayLanguage") && readResponse.ResultCollection["DisplayLanguage"].Value != null)
                    {
                        Int32.TryParse(readResponse.ResultCollection["DisplayLanguage"].Value.ToString(), out displayCode);
                        base.SetValue(_Device.FDADeviceConfiguration.GetEnumLabel("DisplayLanguage", displayCode.ToString()));
                    }

                    // The read status is recorded and forwarded whatever the label steps found, so
                    // a good status does not by itself mean a value was set.
                    _Status = readResponse.Status;
                    callback(readResponse.Status);
                });
        }
    }
}
