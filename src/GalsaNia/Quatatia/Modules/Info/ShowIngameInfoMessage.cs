using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Info
{
    /// <summary>
    /// Asks for the ingame info panel of the given type over the entity; ForceShow and Config are
    /// handed to the panel.
    /// </summary>
    public class ShowIngameInfoMessage : MessageBase
    {
        public ShowIngameInfoMessage(object sender, Type ingameInfo, GameEntity entity, bool forceShow = false, IIngameInfoConfig config = null) : base(sender)
        {
            this.IngameInfo = ingameInfo;
            this.Entity = entity;
            this.ForceShow = forceShow;
            this.Config = config;
        }

        public Type IngameInfo { get; private set; }
        public GameEntity Entity { get; private set; }
        public bool ForceShow { get; private set; }
        public IIngameInfoConfig Config { get; private set; }
    }
}
