/*
 * Every bus message exposes the object that sent it.
 */
namespace GalsaNia.Core.Messages
{
    public interface IMessage
    {
        object Sender { get; }
    }
}
