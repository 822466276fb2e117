/*
 * Generic challenge that exposes its template and data under their concrete types for subclasses.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class TimeChallenge<TTemplate, TData> : BaseTimeChallenge
        where TTemplate : VOTimeChallengeTemplate
        where TData : VOTimeChallenge
    {
        /// <summary>
        /// These hide the base Template and Data, but both are set to the same objects, so typed
        /// access and base access reach the same instances.
        /// </summary>
        public TTemplate Template
        {
            get;
            set;
        }

        public TData Data
        {
            get;
            set;
        }

        protected IMessageBus _bus;

        public TimeChallenge(TTemplate template, TData data) : base(template, data)
        {
            Template = template;
            Data = data;
            IsInitialized = false;

            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
        }
    }
}
