/*
 * Marks a UI button or toggle for the tutorial. Clicks are published on the message bus as
 * TutorialButtonClickedMessage, and the tutorial can disable the button through Active and
 * highlight it through Animate. Awake caches the bus, hooks the click source and attaches a
 * highlight clip that is loaded once from Resources and shared. Setting Active, or enabling the
 * object, reapplies the active state. A TutorialAlwaysActiveButton marker on the object or on a
 * child selectable exempts that object from being disabled.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    public class TutorialButton : MonoBehaviour
    {
        /// <summary>
        /// Cached message bus
        /// </summary>
        private IMessageBus _bus;
        /// <summary>
        /// Compared with the configured id in TutorialButtonClickedCondition.
        /// </summary>
        public string Id;
        /// <summary>
        /// Its Get() value is read as a string sub-id by the conditions and by the pointer.
        /// </summary>
        public PropertyReference SubId;
        /// <summary>
        /// While inactive, true hides the whole object, and false keeps it visible but makes its
        /// selectables non-interactive.
        /// </summary>
        public bool WillHideGameObject;
        /// <summary>
        /// Setting Active back to true shows the object and re-enables its selectables only when
        /// this is true.
        /// </summary>
        public bool AllowEnable;

        // Animation
        private static AnimationClip _animationClip;
        private static bool _searchForAnimation = true;

        private Animation _animation;
        private bool _animate;
        private bool _active = true;
        private TutorialAlwaysActiveButton _alwaysActiveButton;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="GalsaNia.Quatatia.Modules.Tutorial.Scripts.TutorialButton"/> is active.
        /// </summary>
        /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
        public bool Active 
        { 
            get { return _active; }
            set
            {
                _active = value;
                UpdateActiveState();
            }
        }

        public bool Animate
        {
            get
            {
                return _animate;
            }
            set
            {
                _animate = value;
                UpdateAnimation();
            }
        }

        private void UpdateAnimation()
        {
            if(_animationClip == null || _animation == null)
            {
                return;
            }

            if(Animate)
            {
                // A clip that is already playing is not restarted.
                if(_animation.IsPlaying(_animationClip.name))
                {
                    return;
                }
                _animation.enabled = true;
                _animation.PlayQueued(_animationClip.name);
            }
            else
            {
                // Frame 0 is sampled before stopping, so the button returns to the clip's
                // first-frame pose instead of staying where playback stopped.
                _animationClip.SampleAnimation(gameObject, 0);
                _animation.Stop(_animationClip.name);
            }
        }

        /// <summary>
        /// The state is reapplied whenever the object becomes active, so an inactive button that is
        /// turned on elsewhere is hidden or disabled again.
        /// </summary>
        private void OnEnable ()
        {
            UpdateActiveState();
        }

        private void UpdateActiveState ()
        {
            // Don't hide the object if it is always active
            if (_alwaysActiveButton != null && _alwaysActiveButton.Active)
            {
                return;
            }

            if (!Active)
            {
                if (WillHideGameObject)
                {
                    if (gameObject.activeSelf)
                    {
                        gameObject.SetActive(false);
                    }
                }
                else
                {
                    // The search includes inactive children and the object itself. A selectable
                    // with a marker that exists but is inactive is also disabled.
                    IEnumerable<Selectable> selectables = gameObject.GetComponentsInChildren<Selectable>(true);
                    foreach (Selectable selectable in selectables)
                    {
                        TutorialAlwaysActiveButton alwaysActive = selectable.gameObject.GetComponent<TutorialAlwaysActiveButton> ();
                        if (alwaysActive == null || !alwaysActive.Active)
                        {
                            selectable.interactable = false;
                        }
                    }
                }
            }
            else
            {
                if (AllowEnable)
                {
                    if (!gameObject.activeSelf)
                    {
                        gameObject.SetActive(true);
                    }

                    // A selectable with an inactive marker is skipped here, so if it was disabled
                    // earlier it stays non-interactive.
                    IEnumerable<Selectable> selectables = gameObject.GetComponentsInChildren<Selectable>(true);
                    foreach (Selectable selectable in selectables)
                    {
                        TutorialAlwaysActiveButton alwaysActive = selectable.gameObject.GetComponent<TutorialAlwaysActiveButton> ();
                        if (alwaysActive == null || alwaysActive.Active)
                        {
                            selectable.interactable = true;
                        }
                    }
                }
            }
        }

        private void Awake()
        {
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
        
            // A Button takes precedence, and a Toggle is hooked only when no Button is present.
            Button button = this.gameObject.GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(Clicked);
            }
            else
            {
                Toggle toggle = this.gameObject.GetComponent<Toggle>();
                if (toggle != null)
                {
                    toggle.onValueChanged.AddListener(OnToggleChanged);
                }
            }

            _alwaysActiveButton = this.gameObject.GetComponent<TutorialAlwaysActiveButton>();
            // The clip is attached before UpdateAnimation, so an Animate value set earlier takes
            // effect now; before this point UpdateAnimation returns early.
            AddAnimation();
            UpdateAnimation();
        }

        private void AddAnimation()
        {
            // Load the animation if not done
            if (_animationClip == null)
            {
                if (!_searchForAnimation)
                {
                    return;
                }

                _animationClip = Resources.Load<AnimationClip>("Animations/TutorialButtonAnim");
                if (_animationClip == null)
                {
                    _searchForAnimation = false;
                    return;
                }
            }

            _animation = gameObject.GetComponent<Animation>();
            if (_animation == null)
            {
                gameObject.AddComponent(typeof (Animation));
                _animation = gameObject.GetComponent<Animation>();
            }

            // The shared clip is registered under its own name, which is the name IsPlaying,
            // PlayQueued and Stop use to find it.
            _animation.AddClip(_animationClip, _animationClip.name);
        }

        private void Clicked()
        {
            _bus.Publish(new TutorialButtonClickedMessage(this, this));
        }

        private void OnToggleChanged(bool selected)
        {
            // Only switching the toggle on counts as a click; switching it off publishes nothing.
            if (selected)
            {
                _bus.Publish(new TutorialButtonClickedMessage(this, this));
            }
        }
    }
}
