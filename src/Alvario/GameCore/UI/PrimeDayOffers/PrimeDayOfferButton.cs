/*
 * Shows a button for a time-limited prime day offer that counts down to the offer's end and
 * destroys itself when time runs out. SetData sets the countdown, FixedUpdate renders it and Click
 * passes the template to OnClick.
 */
using System;
using GalsaNia.Quatatia.Helper;
using Quatatia.Alvario.PrimeDay;
using Alvario.Stonies.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.GameCore.UI.PrimeDayOffers
{
    public class PrimeDayOfferButton : DataButton<VOPrimeDayOfferTemplate>
    {
        public Text TxtRemainingTime;
        private VOPrimeDayOfferTemplate _template;
        /// <summary>
        /// Stays infinite until SetData runs, so FixedUpdate cannot destroy a button that has no
        /// offer yet.
        /// </summary>
        private float _remainingTime = float.PositiveInfinity;

        protected override int Priority { get { return 110; } }

        public override event Action<ActionButton> OnDestroy;
        public override void Click()
        {
            if (OnClick != null)
                OnClick(_template);
        }

        public override event Action<VOPrimeDayOfferTemplate> OnClick;

        public override void SetData(VOPrimeDayOfferTemplate template, GalsaNia.Core.Messages.IMessageBus messageBus)
        {
            base.SetData(template, messageBus);
            // Seconds until the offer ends: an end 90 s away gives 90, and an end already passed
            // gives a negative value, so the button is destroyed on the next fixed step.
            _remainingTime = (float)(template.EndTimeStamp - DateTime.UtcNow).TotalSeconds;
            _template = template;
        }

        private void FixedUpdate()
        {
            TxtRemainingTime.text = DateUtils.timeSpanString(_remainingTime, false);

            if (_remainingTime <= 0)
            {
                Destroy(gameObject);
            }

            // The decrement comes after the check, so the label always shows the value that was
            // just tested.
            _remainingTime -= Time.fixedDeltaTime;
        }
    }
}
