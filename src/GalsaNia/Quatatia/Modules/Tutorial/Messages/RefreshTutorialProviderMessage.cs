/*
 * Bus message marking a tutorial provider refresh, with State holding a string such as
 * STATE_INIT_REFRESH or STATE_REFRESH_FINISHED; State stays settable after construction, unlike
 * the other payloads here.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Messages
{
    public class RefreshTutorialProviderMessage : MessageBase
    {
        public const string STATE_INIT_REFRESH = "initRefresh";
        public const string STATE_REFRESH_FINISHED = "refreshFinished";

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
