/*
 * Drives a field's in-world info panel: it shows the remaining growth time and the current
 * product's icon, and forwards the finish and cancel actions to the field's data provider. The
 * timer base calls OnTick, and each tick updates the time label.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agriculture.Park;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Agriculture.Scripts
{
    public class FieldIngameInfo : IngameInfoWithTimer
    {
        public Button FinishButton;
        public Image Icon;

        FieldDataProvider _field;

        public override void Init()
        {
            base.Init();

            _field = Entity.GetModule<FieldDataProvider>();
            // Forced so the panel is filled even while its game object is inactive.
            Refresh(true);
        }


        protected void Refresh(bool forceRefresh = false)
        {
            _forceShow = false;


            // An inactive panel is skipped unless forced, which saves the work when nothing is on
            // screen.
            if (gameObject.activeSelf || forceRefresh)
            {
                UpdateTime();

                if (Icon != null)
                    Icon.sprite = ProductUtils.GetProductImageSprite(_field.CurrentProduct);
            }
        }

        public void FinishSeed()
        {
            _field.FinishSeed();
        }

        public void Cancel()
        {
            _field.Cancel();
        }

        protected override void OnTick()
        {
            base.OnTick();
            UpdateTime();
        }


        void UpdateTime()
        {
            if (TimeLabel != null)
            {
                TimeLabel.text = _field.CompletionTime != null
                    ? DateUtils.timeSpanString(_field.CompletionTime.GetRemainingSeconds(), false)
                    : string.Empty;
            }

            // Once the completion time has run out (remaining seconds zero or less), the
            // forced-show flag is cleared.
            if (_field.CompletionTime != null &&
                _field.CompletionTime.GetRemainingSeconds() <= 0)
            {
                _forceShow = false;
            }
        }
    }
}
