/*
 * Bus message that carries a state string. The three constants name the states, but the
 * constructor and the setter accept any string, and handlers may change it.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Messages
{
    public class RefreshTutorialProviderMessage : MessageBase
    {
        public const string STATE_INIT_REFRESH = "initRefresh";
        public const string STATE_REFRESH_FINISHED = "refreshFinished";
        public const string STATE_LOAD_TUTORIAL = "loadTutorial";

        private string _state;

        public RefreshTutorialProviderMessage(object sender, string state) : base(sender)
        {
            _state = state;
        }

        public string State
        {
            get { return _state; }
            set { _state = value; }
        }
    }
}
