/*
 * A bus message that carries a time challenge and a click callback taking a VOTimeChallenge. Both
 * are set once in the constructor and are read-only afterwards.
 */
using System;
using GalsaNia.Core.Messages;
using Alvario.Stonies.Modules.TimeChallenge;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class AddTimeChallengeMessage : MessageBase
    {
		public readonly BaseTimeChallenge TimeChallenge;
		public readonly Action<VOTimeChallenge> OnClick;

		public AddTimeChallengeMessage(object sender, BaseTimeChallenge challenge, Action<VOTimeChallenge> onClick)
			: base(sender)
        {
            TimeChallenge = challenge;
			OnClick = onClick;
        }
    }
}
