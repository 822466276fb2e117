using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Info.Scripts
{
    // The time left of a running job whose entity has an AccelerateIngameInfoModule (a material
    // supplier, a hunt, a collect, a taming ...), with buttons to accelerate or cancel it; the panel
    // closes when the time is up.
    public class AccelerateIngameInfo : IngameInfoWithTimer
    {
        public Image Icon;

        private AccelerateIngameInfoModule _module;

        public override void Init()
        {
            base.Init();

            _module = Entity != null ? Entity.GetModule<AccelerateIngameInfoModule>() : null;
            if (Icon != null && _module != null && !string.IsNullOrEmpty(_module.Icon))
            {
                Icon.sprite = IconUtils.GetIcon(_module.Icon);
            }
            RefreshTime();
        }

        public void Accelerate()
        {
            if (_module != null)
            {
                _module.Accelerate();
            }
        }

        public void Cancel()
        {
            if (_module != null)
            {
                _module.Cancel();
            }
        }

        protected override void OnTick()
        {
            base.OnTick();
            RefreshTime();
        }

        private void RefreshTime()
        {
            var completionTime = _module != null ? _module.CompletionTime : null;
            var remaining = completionTime != null ? completionTime.GetRemainingSeconds() : 0f;
            if (TimeLabel != null)
            {
                TimeLabel.text = remaining > 0 ? DateUtils.timeSpanString(remaining, false) : Loca.Get("less_than_a_minute");
            }
            if (remaining <= 0 && gameObject.activeSelf)
            {
                HideAndDestroy();
            }
        }
    }
}
