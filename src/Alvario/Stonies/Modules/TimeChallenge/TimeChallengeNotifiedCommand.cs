/*
 * Server command reporting that the user has been notified of a challenge; TimeChallengeManager
 * sends it with the template id after flagging a simulated challenge as notified.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    internal class TimeChallengeNotifiedCommand : AbstractCommand
    {
        private string _timeChallengeTemplateId;

        public override string CommandName { get { return "timeChallengeUserNotified"; } }

        public TimeChallengeNotifiedCommand(string timeChallengeTemplateId)
        {
            _timeChallengeTemplateId = timeChallengeTemplateId;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // The template id travels as template_id; ExecuteCommand does nothing locally.
            this.TransferData.Add("template_id", _timeChallengeTemplateId);
        }

        protected override void ExecuteCommand()
        {
        }
    }
}
