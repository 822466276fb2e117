/*
 * Published by ApplicationInitializer each time the service it waits on reports IsInitialized;
 * InitializedObject is that service.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Application
{
    public class InitializedMessage : MessageBase
    {
        private readonly IInitializable _initializedObject;

        public InitializedMessage(object sender, IInitializable initializedObject) : base(sender)
        {
            _initializedObject = initializedObject;
        }

        public IInitializable InitializedObject
        {
            get { return _initializedObject; }
        }
    }
}
