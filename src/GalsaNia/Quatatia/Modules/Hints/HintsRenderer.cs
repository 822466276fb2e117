/*
 * Drives one hint slot: a speech bubble, the advisor, a branch, a tutorial panel, a reminder
 * bubble and a close button. Show and Hide set _hideAdvisor, which HintManager polls through
 * AdvisorHidden, and refresh the contained HintViewModel. The slide methods animate RectTransforms
 * between the active positions captured in Start and fixed offset inactive positions. OnClick
 * raises EventClickClose first, then clears and hides the hint.
 */
using System;
using System.Collections;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Hints
{
    public class HintsRenderer : ViewModelBehavior
    {
        private const float DefaultHintLifetime = 10;
        public Transform ReminderSpeechBubble;
        public Transform PanSpeechbubble;
        public Transform Advisor;
        public Transform Branch;
        public Transform TutorialBottom;
        public Button CloseButton;
        public HintViewModel Hint;
        private bool _hideAdvisor;
        private HintConfig _config;
        private Vector2 _advisorActivePos;
        private Vector2 _advisorInactivePos;
        private Vector2 _advisorDesiredPos;
        private Vector2 _branchActivePos;
        private Vector2 _branchInactivePos;
        private Vector2 _branchDesiredPos;
        private Vector2 _tutorialActivePos;
        private Vector2 _tutorialInactivePos;
        private Vector2 _tutorialDesiredPos;

        public event Action<HintsRenderer> EventHide;
        public event Action<HintsRenderer> EventClickClose;

        /// <summary>
        /// HintManager checks this every frame to decide whether to slide an advisor back on.
        /// </summary>
        public bool AdvisorHidden
        {
            get { return _hideAdvisor; }
        }

        /// <summary>
        /// Only the pan speech bubble is toggled. Advisor and Branch are moved by sliding instead.
        /// </summary>
        private void HideAdvisor()
        {
            if (PanSpeechbubble != null)
            {
                if (PanSpeechbubble.gameObject.activeInHierarchy)
                    PanSpeechbubble.gameObject.SetActive(false);
            }
        }

        private void ShowAdvisor()
        {
            if (PanSpeechbubble != null)
            {
                // Stays hidden while Hide's flag is set.
                if (!_hideAdvisor && !PanSpeechbubble.gameObject.activeInHierarchy)
                    PanSpeechbubble.gameObject.SetActive(true);
            }
        }

        public void Show()
        {
            // Cancels any pending Invoke by method name, so a scheduled reminder cannot fire after
            // the hint is shown again.
            CancelInvoke("HideHintAndShowReminder");
            if (ReminderSpeechBubble.gameObject.activeSelf)
                ReminderSpeechBubble.gameObject.SetActive(false);
            _hideAdvisor = false;
            ShowAdvisor();
            Hint.Refresh();
        }

        public void Hide()
        {
            CancelInvoke("HideHintAndShowReminder");
            if (ReminderSpeechBubble.gameObject.activeSelf)
                ReminderSpeechBubble.gameObject.SetActive(false);
            // Set before Refresh so AdvisorHidden already reads true when EventHide handlers run.
            _hideAdvisor = true;
            HideAdvisor();
            Hint.Refresh();

            if (EventHide != null)
                EventHide(this);
        }

        public void ShowHint(HintConfig config)
        {
            // Hints with null or empty text are ignored without touching the current display.
            if (config == null || string.IsNullOrEmpty(config.Text))
                return;

            Show();
            // This is for the edge case, when the tutorial blurb (which is not closeable) normally deactivates
            // the reminder bubble, to show the advisor. But to be shure, the reminder is deactivated here.
            if (ReminderSpeechBubble.gameObject.activeSelf)
                ReminderSpeechBubble.gameObject.SetActive(false);

            //cancel pending deactivation of reminder
            CancelInvoke("HideHintAndShowReminder");

            _config = config;
            Hint.Config = config;
            Hint.Refresh();

            // These two hint types get no close button, so they cannot be dismissed by the user.
            if (config.HintType == "tutorial_text" || config.HintType == "tutorial_finished_hint")
                CloseButton.gameObject.SetActive(false);
            else
                CloseButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Clears only the view model's config. _config is kept for OnClickShowAgain.
        /// </summary>
        public void KillActiveMessage()
        {
            if (Hint.Config == null)
                return;

            Hint.Config = null;
            Hint.Refresh();
        }

        /// <summary>
        /// Runs only when invoked by name. It swaps an active hint for the reminder bubble and does
        /// nothing when no hint is active.
        /// </summary>
        private void HideHintAndShowReminder()
        {
            if (Hint.Config == null)
                return;

            KillActiveMessage();

            ReminderSpeechBubble.gameObject.SetActive(true);
        }

        /// <summary>
        /// The event is raised before the hint is cleared, so handlers can still read Hint.Config.
        /// </summary>
        public void OnClick()
        {
            if (EventClickClose != null)
                EventClickClose(this);
            KillActiveMessage();
            Hide();
        }

        /// <summary>
        /// Replays the last config, which survives KillActiveMessage because only Hint.Config is
        /// cleared.
        /// </summary>
        public void OnClickShowAgain()
        {
            CancelInvoke("HideHintAndShowReminder");
            if (ReminderSpeechBubble.gameObject.activeSelf)
                ReminderSpeechBubble.gameObject.SetActive(false);
            ShowHint(_config);
        }

        /// <summary>
        /// Plays the hint's default animation, if there is one, and always plays the "click_fail"
        /// sound.
        /// </summary>
        private void OnAnimateHint(AnimateHintMessage msg)
        {
            if (Hint.Animation != null)
            {
                Hint.Animation.Play();
            }

            var soundManager = ServiceLocator.Instance.GetService<ISoundManager>();
            soundManager.PlaySound("click_fail");
        }

        /// <summary>
        /// Inactive positions are offsets from the positions in the scene: the advisor 370 units
        /// left, the branch 200 left and the tutorial panel 350 down. The Vector3 values convert to
        /// Vector2, dropping z.
        /// </summary>
        private void Start()
        {
            _bus.Subscribe<AnimateHintMessage>(OnAnimateHint);

            HideAdvisor(); // hide inactive advisor per startup.
            if (Advisor != null)
            {
                _advisorActivePos = Advisor.GetComponent<RectTransform>().anchoredPosition;
                _advisorInactivePos = new Vector3(_advisorActivePos.x - 370, _advisorActivePos.y);
                _advisorDesiredPos = _advisorActivePos;
            }

            if (Branch != null)
            {
                _branchActivePos = Branch.GetComponent<RectTransform>().anchoredPosition;
                _branchInactivePos = new Vector3(_branchActivePos.x - 200, _branchActivePos.y);
                _branchDesiredPos = _branchActivePos;
            }

            if (TutorialBottom != null)
            {
                _tutorialActivePos = TutorialBottom.GetComponent<RectTransform>().anchoredPosition;
                _tutorialInactivePos = new Vector3(_tutorialActivePos.x, _tutorialActivePos.y - 350);
                _tutorialDesiredPos = _tutorialActivePos;
            }
        }

        /// <summary>
        /// Each call starts a new coroutine. Earlier slides on the same target are not stopped and
        /// keep lerping toward their own targets.
        /// </summary>
        public void SlideDragonOff()
        {
            if (Advisor != null)
            {
                _advisorDesiredPos = _advisorInactivePos;
                StartCoroutine(SlideAnchoredPos(Advisor.GetComponent<RectTransform>(), _advisorDesiredPos));
            }

            if (Branch != null)
            {
                _branchDesiredPos = _branchInactivePos;
                StartCoroutine(SlideAnchoredPos(Branch.GetComponent<RectTransform>(), _branchDesiredPos));
            }
        }

        public void SlideDragonOn()
        {
            if (Advisor != null)
            {
                _advisorDesiredPos = _advisorActivePos;
                // The advisor slides on in 0.6 seconds instead of the default 0.8.
                StartCoroutine(SlideAnchoredPos(Advisor.GetComponent<RectTransform>(), _advisorDesiredPos, 0.6f));
            }

            if (Branch != null)
            {
                _branchDesiredPos = _branchActivePos;
                StartCoroutine(SlideAnchoredPos(Branch.GetComponent<RectTransform>(), _branchDesiredPos));
            }
        }

        public void SlideTutorialOff()
        {
            if (TutorialBottom != null)
            {
                _tutorialDesiredPos = _tutorialInactivePos;
                StartCoroutine(SlideAnchoredPos(TutorialBottom.GetComponent<RectTransform>(), _tutorialDesiredPos));
            }
        }

        public void SlideTutorialOn()
        {
            if (TutorialBottom != null)
            {
                _tutorialDesiredPos = _tutorialActivePos;
                StartCoroutine(SlideAnchoredPos(TutorialBottom.GetComponent<RectTransform>(), _tutorialDesiredPos));
            }
        }

        /// <summary>
        ///     Use this method to animate objects between to positions with "anchored position coordinates".
        ///     Start Position will be the target's current anchored position at the time this coroutine is started!
        /// </summary>
        private IEnumerator SlideAnchoredPos(RectTransform target, Vector2 toPosition, float duration = 0.8f)
        {
            var distance = Vector3.Distance(target.anchoredPosition, toPosition);
            var waitForFrame = new WaitForEndOfFrame();
            var t = 0.0f;
            // Each frame lerps from the current position, not the start, by a smoothstepped t, so
            // movement eases out. At 60 fps with 0.8 seconds, t grows by about 0.021 per frame.
            // The last pass has t above 1, where SmoothStep clamps to 1 and the target is reached
            // exactly.
            while (t <= 1.0f)
            {
                t += Time.deltaTime / duration;
                target.anchoredPosition =
                    Vector3.Lerp(target.anchoredPosition, toPosition, Mathf.SmoothStep(0.0f, 1.0f, t));
                yield return waitForFrame;
            }
        }
    }
}
