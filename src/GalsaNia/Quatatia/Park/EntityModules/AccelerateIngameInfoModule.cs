/*
 * Base for entity modules whose click opens the acceleration info panel; subclasses supply the
 * completion time, icon and the accelerate and cancel actions. A click counts as handled only in
 * the own park while the completion time is set and still in the future, and a handled click
 * suppresses the context menu.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Services;
using System;
using GalsaNia.Quatatia.Modules.Shop;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public abstract class AccelerateIngameInfoModule : IGameEntityModule, IEntityClickedModule
	{
		private IMessageBus _messageBus;

        public AccelerateIngameInfoModule(IMessageBus messageBus)
        {
            _messageBus = messageBus;
        }

        public GameEntity Owner { get; set; }

        public abstract EpochTime CompletionTime { get; }

        public abstract string Icon { get; }
    
        public bool EntityClicked(bool ownPark)
        {
            if (ownPark && (CompletionTime != null && CompletionTime.GetRemainingSeconds() > 0))
            {
                _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(AccelerateIngameInfo), Owner, true));
                return true;
            }
            return false;
        }

		public abstract void Accelerate ();
		public abstract void Cancel ();

		public bool AvoidContextMenuWhenHandled
		{
			get
			{
				return true;
			}
		}

		public Type ContextMenu
		{
			get {
				return null;
			}
		}
	}
}
