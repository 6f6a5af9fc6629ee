/*
 * Registers the return abort page when entered, then queues the applied process value page on
 * Next.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Delegates;
using SOLRELIO.Util;

namespace Device2000BL
{
    class AppliedZeroOrSpan : SOLRELIO.Controls.MethodPage
    {
        public AppliedZeroOrSpan(ILogger logger) : base(logger)
        {

        }

        public override void Enter()
        {
            Wizard.AddAbortMethod(Device2000Common.ReturnToMantRvpAbortPage, true);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Adds the page and invokes callback immediately; no device read happens here.
            Wizard.AddMethodPage(Device2000Common.AdjustCurrentAppliedProcessValPage);
            callback.Invoke();
        }
    }
}
