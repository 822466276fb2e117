/*
 * Shows a button for a payment package and, when the package has a time limit, counts it down in
 * real time. At zero it destroys itself and raises OnDestroy. Click passes the package to OnClick.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using Alvario.Stonies.Payment;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.UI.Starterpack
{
    public class StarterpackButton : DataButton<VOPaymentPackage>
    {
        [SerializeField]
        protected Text LblTime;

        public override event Action<VOPaymentPackage> OnClick;
        public override event Action<ActionButton> OnDestroy;

        public override void SetData(VOPaymentPackage timeChallenge, IMessageBus messageBus)
        {
            base.SetData(timeChallenge, messageBus);
            // The countdown label is shown only when the package has a RemainingTime, and
            // FixedUpdate skips packages without one.
            LblTime.gameObject.SetActive(Data.RemainingTime != null);
        }

        public override void Click()
        {
            if (OnClick != null)
                OnClick(Data);
        }

        protected override int Priority
        {
            get { return 100; }
        }

        protected virtual void FixedUpdate()
        {
            if (Data == null)
                return;

            if (Data.RemainingTime == null)
                return;

            // Real time since startup is used, so the countdown ignores the game's time scale.
            // Example: RemainingTime 3600, created at 100 s and now 160 s gives 3600 - 60 = 3540.
            var remainingTime = Data.RemainingTime.Value - (Time.realtimeSinceStartup - Data.TimeOfCreation);
            // Unity defers Destroy until the end of the frame. OnDestroy is still raised and the
            // label still updated on this step, with a value at or below zero.
            if (remainingTime <= 0)
            {
                Destroy(gameObject);
                if (OnDestroy != null)
                {
                    OnDestroy(this);
                }
            }

            LblTime.text = DateUtils.timeSpanString(remainingTime, false);
        }
    }
}
