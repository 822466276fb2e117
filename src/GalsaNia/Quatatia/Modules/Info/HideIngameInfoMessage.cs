/*
 * Bus message naming an in-game info type and its GameEntity. Remove defaults to true and, unlike
 * the other properties, stays publicly settable after construction.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using System;

namespace GalsaNia.Quatatia.Modules.Info
{
    public class HideIngameInfoMessage : MessageBase
    {
        public HideIngameInfoMessage(object sender, Type ingameInfo, GameEntity entity, bool remove = true) : base(sender)
        {
            this.IngameInfo = ingameInfo;
            this.Entity = entity;
            this.Remove = remove;
        }

        public Type IngameInfo { get; private set; }
        public GameEntity Entity { get; private set; }
        public bool Remove { get; set; }
    }
}
