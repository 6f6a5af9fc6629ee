/*
 * Trims the device output at 20 mA by letting the operator overwrite the "AnalogValueDacGain" item
 * and then writing it back. Enter reads "LoopCurrent" and stores the reading as a float under
 * "LoopCurrent20mA" for EqualRefMeter20mA.Enter. It also seeds "AnalogValueDacGain" with the
 * reading rounded to three decimals, then enables Finish. OnNext validates the edited entry with
 * GenericMethods and writes it. On a good write it queues "EqualRefMeter20mAPage"; failures load
 * error pages with "LeaveFixedCurrentLoopPage" as the abort target.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;


namespace Device4000BL
{
    /// <summary>
    /// Method page that trims the loop current to 20 mA.
    /// </summary>
    internal class TrimLoopCurrentValueTo20mA : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the TrimLoopCurrentValueTo20mA class.
        /// </summary>
        /// <param name="logger">logger</param>
        public TrimLoopCurrentValueTo20mA(ILogger logger)
            : base(logger) { }

        /// <summary>
        /// Enter
        /// </summary>
        public override void Enter()
        {
            // Finish is enabled only at the end of the read lambda, so every failure path in Enter
            // leaves the operator with Abort alone.
            this.Wizard.SetActionButtonState(MethodPageButtonState.FinishButtonDisabled);
            this.Wizard.SetActionButtonState(MethodPageButtonState.AbortButtonEnabled);
            if (this.Controller == null)
            {
                this._Log.Error("TrimLoopCurrentValueTo20mA :: Enter : Controller is null ", LogType.FileOnly);
                return;

            }

            IDataItem targetDataItem = this.Controller.GetItem("AnalogValueDacGain");
            if (targetDataItem == null)
            {
                this._Log.Error("TrimLoopCurrentValueTo20mA :: Enter : dataItem is null ", LogType.FileOnly);
                return;
            }

            targetDataItem.IsHot = false;
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("LoopCurrent"));
            this.Controller.ReadAsync(new OperationContext(), itemCollection, readResponse =>
            {
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    this._Log.Error("TrimLoopCurrentValueTo20mA :: OnNext : readResponse Or readResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }

                // The indexer is used only after Contains confirms the name, and a null value
                // stops before parsing.
                if (!readResponse.ResultCollection.Contains("LoopCurrent") || readResponse.ResultCollection["LoopCurrent"].Value == null)
                {
                    this._Log.Error("TrimLoopCurrentValueTo20mA :: OnNext : readResponse Or readResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                float currentValue;
                // The reading is parsed twice from the same text: as float for the shared
                // "LoopCurrent20mA" object, and as double for rounding.
                if (!float.TryParse(readResponse.ResultCollection["LoopCurrent"].Value.ToString(), out currentValue))
                {
                    this._Log.Error("TrimLoopCurrentValueTo20mA :: OnNext : readResponse Or readResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                if (this.Controller == null)
                {
                    this._Log.Error("TrimLoopCurrentValueTo20mA :: OnNext : Controller is null", LogType.FileOnly);
                    return;
                }
                // EqualRefMeter20mA.Enter reads this object and formats it into its message.
                this.Controller.SetObject("LoopCurrent20mA", currentValue);

                IDataItem dacGainItem = this.Controller.GetItem("AnalogValueDacGain");

                double loopCurrentValue;
                if (!double.TryParse(readResponse.ResultCollection["LoopCurrent"].Value.ToString(), out loopCurrentValue))
                {
                    this._Log.Error("EnterLoopCurrentValue :: Enter : Loop Current value conversion is failed", LogType.FileOnly);
                    return;
                }
                // The seed is rounded to three decimals and always printed with three, in the
                // current culture's format; a reading of 19.98764 becomes "19.988" and 20 becomes
                // "20.000".
                dacGainItem.SetValue(string.Format("{0:0.000}", Math.Round(loopCurrentValue, 3)));

                this.Wizard.IsWidgetEnabled = true;
                this.Wizard.SetActionButtonState(MethodPageButtonState.FinishButtonEnabled);
            });
        }

        /// <summary>
        /// OnNext
        /// </summary>
        /// <param name="callback">delegate callback</param>
        public override void OnNext(LoadNextCallback callback)
        {

            // Finish stays off while the write is pending; each validation failure below
            // re-enables it so the entry can be corrected.
            this.Wizard.SetActionButtonState(MethodPageButtonState.FinishButtonDisabled);
            this.Wizard.SetActionButtonState(MethodPageButtonState.AbortButtonEnabled);
            GenericMethods genericMethods = new GenericMethods(this.Controller, this._Log);

            DataItemCollection DC = this.Controller.BindableItemCollection;
            if (DC == null)
            {
                this._Log.Error("TrimLoopCurrentValueTo20mA :: OnNext : DataCollection is Null", LogType.FileOnly);
                return;
            }

            DataItem dataIem = DC["AnalogValueDacGain"] as DataItem;
            // Both Value and UserValue must be set; otherwise the method is cancelled.
            if (dataIem.Value == null || dataIem.UserValue == null)
            {
                this._Log.Error("TrimLoopCurrentValueTo4mA :: OnNext : TotalizedVolumeValue or TotalizedVolumeValue.UserValue is Null", LogType.FileOnly);
                this.Wizard.AddMethodPage("MethodCancelledPage");
                callback();
                return;
            }

            // An empty entry, a lone minus sign or a lone period is rejected before type
            // validation. Each gets its own message, and DisplayInvalidMessage restores the device
            // value.
            if (dataIem.UserValue.Equals(string.Empty) || dataIem.UserValue.Equals("-") || dataIem.UserValue.Equals("."))
            {
                if (dataIem.UserValue.Equals(string.Empty))

                    genericMethods.DisplayInvalidMessage("empty_value_not_allowed_label", dataIem);

                if (dataIem.UserValue.Equals("-") || dataIem.UserValue.Equals("."))

                    genericMethods.DisplayInvalidMessage("res_CharacterDoesNotMatchInputMask", dataIem);

                this.Wizard.SetActionButtonState(MethodPageButtonState.FinishButtonEnabled);
                return;
            }

            // ValidateMessage returns true when the entry does not parse for the item's data type,
            // e.g. "abc" for a Float item; it restores the device value before the dialog appears.
            bool isWarningMessage = genericMethods.ValidateMessage(dataIem);

            if (isWarningMessage == true)
            {
                genericMethods.DisplayInvalidMessage("res_Enteredvalueexceeds", dataIem);
                this.Wizard.SetActionButtonState(MethodPageButtonState.FinishButtonEnabled);
                return;
            }

            ItemValueCollection itemValueCollection = new ItemValueCollection();
            // UserValue is written as it stands, e.g. "20.013" if the operator typed that over the
            // seeded "19.988".
            itemValueCollection.Add(new ItemValue("AnalogValueDacGain", dataIem.UserValue));

            this.Controller.WriteAsync(new OperationContext(), itemValueCollection, writeResponse =>
            {
                if (writeResponse == null || writeResponse.Status == null)
                {
                    this._Log.Error("TrimLoopCurrentValueTo20mA :: OnNext : writeResponse or  writeResponse.Status is Null.", LogType.FileOnly);
                    this.Wizard.AddMethodPage("MethodCancelledPage");
                    callback();
                    return;
                }

                // Rejected or busy clears the queue, sets leave-fixed-current as the abort target
                // and passes "TrimLoopCurrentTo20mAPage" with "ResponseFor20mAPage" to the error
                // loader.
                if (writeResponse.Status.Code == StatusCode.Request_Rejected || writeResponse.Status.Code == StatusCode.Device_Busy)
                {
                    this.Wizard.RemoveAllPages();
                    this.Wizard.AddAbortMethod("LeaveFixedCurrentLoopPage", true);
                    this.Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "TrimLoopCurrentTo20mAPage", "ResponseFor20mAPage", callback);
                    return;
                }

                // Other error statuses get the same abort setup, log the response code and pass
                // "AbortLastErrorPage" and "ErrorPage" to the error loader.
                if (StatusCode.IsError(writeResponse.Status))
                {
                    this.Wizard.RemoveAllPages();
                    this.Wizard.AddAbortMethod("LeaveFixedCurrentLoopPage", true);
                    this._Log.Error(string.Format("TrimLoopCurrentValueTo20mA :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                    this.Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "AbortLastErrorPage", "ErrorPage", callback);
                    return;
                }

                else if (StatusCode.IsGood(writeResponse.Status))
                {
                    this.Wizard.AddMethodPage("EqualRefMeter20mAPage");
                    callback();
                }
            });
        }

        /// <summary>
        /// OnCancel
        /// </summary>
        /// <param name="callback">delegate callback</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            this.Wizard.AddMethodPage("MethodCancelledPage");
            callback();
        }
    }
}
