using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Info.Scripts
{
    // An ingame info that shows a remaining time: OnTick runs once a second while it is shown.
    public class IngameInfoWithTimer : IngameInfo
    {
        private const float TickInterval = 1f;

        public Text TimeLabel;

        private Coroutine _ticker;

        public override void Show()
        {
            base.Show();
            // Restarted on every show; hiding the panel stops the coroutine.
            if (_ticker != null)
            {
                StopCoroutine(_ticker);
            }
            _ticker = isActiveAndEnabled ? StartCoroutine(Tick()) : null;
        }

        protected virtual void OnTick()
        {
        }

        private IEnumerator Tick()
        {
            while (true)
            {
                yield return new WaitForSeconds(TickInterval);
                OnTick();
            }
        }
    }
}
