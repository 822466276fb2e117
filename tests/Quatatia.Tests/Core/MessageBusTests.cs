/*
 * Checks MessageBus delivery: a subscriber gets only messages of its type or of a type derived
 * from it. It stops getting them once the token returned by Subscribe is disposed.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.Messages;
using Xunit;

namespace Quatatia.Tests.Core
{
    public class MessageBusTests
    {
        [Fact]
        public void DeliversByTypeUntilTheTokenIsDisposed()
        {
            var bus = new MessageBus();
            var focus = new List<FocusMessage>();
            var allowed = 0;
            var token = bus.Subscribe<FocusMessage>(focus.Add);
            bus.Subscribe<SetAllowedInputMessage>(m => allowed++);

            // The FocusMessage reaches only the FocusMessage subscriber; the
            // SetAllowedInputMessage count stays at zero.
            bus.Publish(new FocusMessage(null, this));
            Assert.Single(focus);
            Assert.Equal(0, allowed);

            token.Dispose();
            bus.Publish(new FocusMessage(null, this));
            Assert.Single(focus);
        }

        [Fact]
        public void ASubscriberOfTheBaseTypeGetsDerivedMessages()
        {
            var bus = new MessageBus();
            var seen = 0;
            // A subscriber to MessageBase catches a FocusMessage, so dispatch follows the type
            // hierarchy and not only the exact type.
            bus.Subscribe<MessageBase>(m => seen++);
            bus.Publish(new FocusMessage(null, this));
            Assert.Equal(1, seen);
        }
    }
}
