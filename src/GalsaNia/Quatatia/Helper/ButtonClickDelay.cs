/*
 * Repeats a button's submit action while the pointer is held, speeding up over time. Pressing
 * starts a coroutine that waits the current delay and then fires the submit event on the button.
 * Every fourth fire shortens the delay by DelayDecrease, until the delay is no longer above that
 * step. Releasing the pointer stops the coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

namespace GalsaNia.Quatatia.Helper
{
    [RequireComponent(typeof(Button))]
	public class ButtonClickDelay : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public float StartDelay = 0.25f;
        public float DelayDecrease = 0.1f;
        private int _ticksToWait = 3;

        private float _currentDelay;
        private float _currentDecrease;
        private int _currentTick;
        private Button _button;

        public void Awake()
        {
            _button = GetComponent<Button>();
        }

        public void OnPointerDown(PointerEventData data)
        {
            _currentDelay = StartDelay;
            _currentTick = _ticksToWait;
            // Started and stopped by name, because StopCoroutine with a string only stops
            // coroutines started with the string form.
            StartCoroutine("DelayEnable");
        }

        public void OnPointerUp(PointerEventData data)
        {
            StopCoroutine("DelayEnable");
        }

        private IEnumerator DelayEnable()
        {
            while (true)
            {
                yield return new WaitForSeconds(_currentDelay);
                PointerEventData pointer = new PointerEventData(EventSystem.current);
                ExecuteEvents.Execute(_button.gameObject, pointer, ExecuteEvents.submitHandler);

                // With the defaults, the delay is 0.25 s for four fires and 0.15 s for the next
                // four. It then drops to about 0.05 s, which is not above 0.1, so it stays there.
                if (_currentDelay > DelayDecrease)
                {
                    if (_currentTick == 0)
                    {
                        _currentDelay -= DelayDecrease;
                        _currentTick = _ticksToWait;
                    }
                    else
                    {
                        _currentTick--;
                    }
                }
            }
        }
    }
}
