/*
 * Shows one pending reward's icon with a stack count. The count starts at 1, and its label is
 * hidden while it equals 1, so only stacks of two or more show text such as "x2". Clicking raises
 * OnClick with the stored reward.
 */
namespace Alvario.Stonies.UI
{
	using GalsaNia.Core.Messages;
	using GalsaNia.Quatatia.Modules.Rewards;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class PendingRewardButton : DataButton<VOReward>
    {
		public Image ImgIcon;
		public Text Count;
		/// <summary>
		/// Starts at 1 because one button stands for at least one reward; each call to
		/// IncreaseCount or DecreaseCount moves it by exactly one.
		/// </summary>
		private int _currentCount = 1;

		public int CurrentCount { get { return this._currentCount; } }

		public override event Action<VOReward> OnClick;
        public override event Action<ActionButton> OnDestroy;
		
		public override void Click()
        {
            if (this.OnClick != null)
            {
                this.OnClick.Invoke(this.Data);
            }
        }

        public override void SetData(VOReward reward, IMessageBus messageBus)
        {
			base.SetData(reward, messageBus);

			this.ImgIcon.sprite = reward.IconSprite;
			this.Count.text = "x" + this._currentCount;
			if (this._currentCount == 1)
				this.Count.gameObject.SetActive(false);
        }

        protected override int Priority
        {
            get { return 0; }
        }

		public void IncreaseCount()
		{
			this._currentCount++;
			this.Count.text = "x" + this._currentCount;
			if (this._currentCount > 1)
				this.Count.gameObject.SetActive(true);
		}

		public void DecreaseCount()
		{
			this._currentCount--;
			this.Count.text = "x" + this._currentCount;
			// Going from 2 to 1 hides the label again, though its text is still set to "x1".
			if (this._currentCount == 1)
				this.Count.gameObject.SetActive(false);
		}
    }
}
