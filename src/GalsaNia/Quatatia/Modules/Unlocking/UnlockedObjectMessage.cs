/*
 * Announces on the bus that one object, identified by its MongoId, has just been unlocked.
 */
namespace GalsaNia.Quatatia.Modules.Unlocking
{
	using GalsaNia.Core.Messages;
	using GalsaNia.Quatatia.Modules.Mongo;

	public class UnlockedObjectMessage : MessageBase
	{
		public UnlockedObjectMessage(object sender, MongoId unlockedObjectId) : base(sender)
		{
			UnlockedObjectId = unlockedObjectId;
		}

		public MongoId UnlockedObjectId { get; private set; }
	}
}
