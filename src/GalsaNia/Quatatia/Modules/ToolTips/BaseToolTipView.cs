/*
 * Base for tooltip views: Awake caches the RectTransform the manager positions, then calls the
 * OnAwake hook, and Update calls OnTick once every 25 frames. The generic subclass stores the
 * config and passes it on typed.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.ToolTips
{
	public abstract class BaseToolTipView : MonoBehaviour
	{
		public RectTransform RectTransform
		{
			get;
			protected set;
		}

		private void Awake()
		{
			RectTransform = gameObject.GetComponent<RectTransform>();
			OnAwake();
		}

		protected virtual void OnAwake()
		{}

		public void HideToolTip()
		{
			ToolTipManager.Instance.HideToolTip();
		}

		private int _delayedUpdate;

		private void Update()
		{
			// Counts frames, not seconds, so the tick interval depends on the frame rate.
			_delayedUpdate++;
			if (_delayedUpdate < 25)
			{
				return;
			}
			OnTick();
			_delayedUpdate = 0;
		}

		protected virtual void OnTick()
		{}

		public abstract void SetData(IToolTipConfig data);

		public abstract IToolTipConfig GetData();
	}

	public abstract class BaseToolTipView<DataType> : BaseToolTipView where DataType : IToolTipConfig
	{
		protected DataType _data;

		public override void SetData(IToolTipConfig data)
		{
			// A config of another type throws here.
			_data = (DataType)data;
			SetData((DataType)data);
		}

		public abstract void SetData(DataType data);

		public override IToolTipConfig GetData()
		{
			return _data;
		}
	}
}
