/*
 * Wizard page that, on entry, registers ReturnToNormalAbortPage as the abort target and, on Next,
 * queues SettingFldDev20mAPage and lets the wizard advance.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device2000BL
{
    internal class ConnectReferenceMeter : MethodPage
    {
        public ConnectReferenceMeter(ILogger logger)
           : base(logger)
        {
        }

        public override void Enter()
        {
            Wizard.AddAbortMethod("ReturnToNormalAbortPage", true);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            Wizard.AddMethodPage("SettingFldDev20mAPage");
            callback();
        }
    }
}
