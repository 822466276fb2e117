using System;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Friends.Visit
{
    /// <summary>
    /// Definition for the tasks users can do when visiting their friends
    /// </summary>
    public interface IFriendTask
    {
        /// <summary>
        /// The game entity the task applies to.
        /// </summary>
        GameEntity Entity { get; }

        /// <summary>
        /// Raised when Done changes, so task lists can update.
        /// </summary>
        event EventHandler DoneChanged;
        
        bool Done { get; set; }

        /// <summary>
        /// Returns a copy, so each visit has its own Done state.
        /// </summary>
        IFriendTask Clone();

        void Activate();

        void Focus();
    }

}
