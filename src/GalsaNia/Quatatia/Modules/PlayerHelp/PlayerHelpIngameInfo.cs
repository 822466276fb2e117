/*
 * Shows a click-to-help prompt over an entity, with a fill bar that tracks clicks toward a target.
 * Every live prompt sits in a shared static queue, and only the front one runs its timer.
 * ConfigSet copies the limits and the click progress into the fill bar. Update promotes the front
 * entry, asks the help module to check usage when the bar is full, and publishes a hide message
 * when time runs out short of the target. Waiting entries that already have enough clicks show an
 * animated ellipsis. Destruction removes the entry from the queue first, plays an explode
 * animation and then destroys the object.
 */
using GalsaNia.Quatatia.Modules.Info;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.PlayerHelp
{
    public class PlayerHelpIngameInfo : IngameInfo, IPointerClickHandler
    {
        /// <summary>
        /// Static, so it is shared across all instances and scenes; entries leave through
        /// DestroySelf, and destroyed ones are dropped in Update.
        /// </summary>
        public static List<PlayerHelpIngameInfo> HelpQueue = new List<PlayerHelpIngameInfo>(); 

        public Image ClickFill;
        public FillProgressBar TimeFill;
        public Animation Animation;

        public GameObject DestroyEffect;

        private PlayerHelpModule _playerHelpModule;
        private bool _isDestroying;
        private PlayerHelpIngameInfoConfig _config;
        private bool _isFirstInQueue;
        private int _pointCounter;

        /// <summary>
        /// The order of Init calls sets each prompt's place in the queue.
        /// </summary>
        public override void Init()
        {
            base.Init();
            HelpQueue.Add(this);
            _forceShow = true;
            _pointCounter = 0;
            _playerHelpModule = Entity.GetModule<PlayerHelpModule>();
        }

        protected override void ConfigSet()
        {
            base.ConfigSet();
            _config = (PlayerHelpIngameInfoConfig) Config;
            TimeFill.maxClicks = _config.ClicksNeeded;
            TimeFill.TimeBeforeLose = _config.TimeBeforeLose;
            TimeFill.AnimationDuration = _config.AnimationDuration;
            
            // Example: 2 of 5 clicks shows "3". When no clicks are left, the previous text stays.
            var clicksLeft = _config.ClicksNeeded - _config.Clicks;
            if (clicksLeft > 0)
            {
                TimeFill.InfoText = clicksLeft.ToString();
            }
                        
            // The cast makes this a float division, so 3 of 5 gives 0.6 rather than 0.
            ClickFill.fillAmount = (float) _config.Clicks / _config.ClicksNeeded;
            // Progress only moves forward. A waiting prompt records its clicks and gets a single
            // IncreaseFillAmount when it reaches the front.
            if (_config.Clicks > TimeFill.clicks)
            {
                TimeFill.clicks = _config.Clicks;
                if (_isFirstInQueue)
                {
                    TimeFill.IncreaseFillAmount();
                }
            }
        }

        private void Update()
        {
            if (_isDestroying)
            {
                return;
            }

            // Unity compares destroyed objects as equal to null, so this drops entries destroyed
            // without going through DestroySelf.
            HelpQueue.RemoveAll(info => info == null);
            // Index 0 exists because this instance is still listed: Init added it, and only
            // DestroySelf removes it, after setting _isDestroying.
            if (!_isFirstInQueue && HelpQueue[0] == this)
            {
                if (_config.Clicks >= _config.ClicksNeeded)
                {
                    TimeFill.InfoText = string.Empty;
                }
                _isFirstInQueue = true;
                TimeFill.IncreaseFillAmount();
            }
            
            if (_isFirstInQueue)
            {
                if (TimeFill.FillBar.fillAmount >= 1f)
                {
                    // Called on every frame while the bar stays full, not just once.
                    _playerHelpModule.CheckUsage();
                }
                
                // The prompt is lost only when the timer has run out, the bar has drained to zero
                // and the click target has not been met.
                if (TimeFill.TimeBeforeLose <= 0 && TimeFill.FillBar.fillAmount == 0 && _config.Clicks < _config.ClicksNeeded)
                {
                    _messageBus.Publish(new HideIngameInfoMessage(this, typeof(PlayerHelpIngameInfo), Entity, true));
                }
            }
            else
            {
                if (_config.Clicks >= _config.ClicksNeeded)
                {
                    // The frame counter cycles through 0 to 30. Frames 0 to 9 show ".", frames 10
                    // to 19 show ".." and frames 20 to 30 show "...", then the count starts over.
                    if (_pointCounter == 0)
                    {
                        TimeFill.InfoText = ".";
                    }
                    if (_pointCounter == 10)
                    {
                        TimeFill.InfoText = "..";
                    }
                    else if (_pointCounter == 20)
                    {
                        TimeFill.InfoText = "...";
                    }

                    _pointCounter++;
                    if (_pointCounter > 30)
                    {
                        _pointCounter = 0;
                    }
                }
            }
        }

        protected override void InternalDestroy()
        {
            StartCoroutine(DestroySelf());
        }

        private IEnumerator DestroySelf()
        {
            _isDestroying = true;
            // Removing the entry first lets the next prompt become first on its next Update while
            // this one is still animating.
            HelpQueue.Remove(this);
            Animation.PlayQueued("explodeAnim");
            var particle = Instantiate(DestroyEffect);
            particle.transform.position = transform.position;
            particle.transform.rotation = transform.rotation;
            // Parenting keeps the particle on this object, so the final Destroy removes it too.
            particle.transform.SetParent(transform, true);

            yield return new WaitForSeconds(Animation.GetClip("explodeAnim").length);

            Destroy(gameObject);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Every click on the prompt is passed to the entity's help module.
            Entity.GetModule<PlayerHelpModule>().EntityClicked(true);
        }
    }
}
