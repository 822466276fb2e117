/*
 * Commits creation, removal and updates of an entity's data, identified by id.
 */
using GalsaNia.Core.Game.Entities;


namespace GalsaNia.Quatatia.Park
{
	public interface IGameEntityDataProvider
  {
		string Id { get;}
		void CommitEntityCreation();
		void CommitEntityRemoval();
		void CommitUpdate();
	}
}
