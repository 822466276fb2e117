/*
 * Base for action buttons that hold one typed value. SetData stores the value and the message bus,
 * and subclasses raise OnClick with that value.
 */
namespace Alvario.Stonies.UI
{
	using GalsaNia.Core.Messages;
    using System;
    using UnityEngine;

    public abstract class DataButton<T> : ActionButton
    {
        protected T Data;

        public abstract event Action<T> OnClick;

        public virtual void SetData(T data, IMessageBus messageBus)
        {
            this.Data = data;
            this.Bus = messageBus;
        }

        public virtual T GetData()
        {
            return this.Data;
        }
    }
}
