/*
 * Wraps an AutoAnimationController for a game entity and routes animation, visual-state and
 * activity requests to it, attaching OnAnimationComplete as the callback only when the caller
 * names a completion state. When a tracked animation finishes, OnAnimationComplete moves the
 * owner's MeshRenderModule to that state if the current state's rules allow it. A separate
 * per-type listener registry lets code publish named animation events with string data to
 * subscribers. SetController must be called before any play or state call, because those calls use
 * the controller without a null check.
 */
using GalsaNia.Animations;
using GalsaNia.Core.Game.Entities;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Agents
{
    public class AnimationModule : IGameEntityModule
    {
        private AutoAnimationController _controller;

        /// <summary>
        /// Incremented in the constructor and decremented in the finalizer, so it counts instances
        /// created and not yet finalized, not instances still in use.
        /// </summary>
        public static int InstanceCount;
        private GameEntity _owner;

        /// <summary>
        /// Last activity sent to the controller; SetActivity compares against it to skip repeated
        /// requests.
        /// </summary>
        private string _currentActivity;

        public delegate void AnimationEventListener(Dictionary<string, string> data);

        /// <summary>
        /// Listeners keyed by event type; each list holds a given delegate at most once, which
        /// RegisterEventListener enforces.
        /// </summary>
        private Dictionary<string, List<AnimationEventListener>> _eventListeners = new Dictionary<string, List<AnimationEventListener>>();

        public AnimationModule()
        {
            InstanceCount++;
        }

        public GameEntity Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Resets the tracked activity to "unknown" so that the first SetActivity call after a
        /// controller swap reaches the new controller, unless the requested activity is itself
        /// "unknown".
        /// </summary>
        public void SetController(AutoAnimationController controller)
        {
            this._controller = controller;
            this._currentActivity = "unknown";
        }

        ~AnimationModule()
        {
            InstanceCount--;
        }

        public bool IsSlaveController
        {
            get { return this._controller is SlaveAutoAnimationController; }
        }

        /// <summary>
        /// Only slave controllers accept a master; for any other controller the call does nothing.
        /// </summary>
        public void SetMasterController(AutoAnimationController master)
        {
            if (this.IsSlaveController)
            {
                (this._controller as SlaveAutoAnimationController).SetMasterController(master);
            }
        }

        /// <summary>
        /// With abortAnimation set, the running animation is aborted with a zero argument before
        /// the new one starts. A null animationCompleteState means no completion callback, so the
        /// renderer state is left untouched when the animation ends.
        /// </summary>
        public void PlayAnimation(string animName, string animationCompleteState = null, bool abortAnimation = false)
        {
            if (abortAnimation)
            {
                this._controller.AbortCurrentAnimation(0f);
            }

            if (animationCompleteState == null)
            {
                this._controller.PlayAnimation(animName, null, animationCompleteState);
            }
            else
            {
                this._controller.PlayAnimation(animName, this.OnAnimationComplete, animationCompleteState);
            }
        }

        /// <summary>
        /// A slave controller stops following its master first, so the explicitly requested visual
        /// state is not overridden by the master's playback.
        /// </summary>
        public void SetVisualState(string visualStateName, string animationCompleteState = null, bool playTransition = true)
        {
            if (this._controller != null)
            {
                if (this._controller is SlaveAutoAnimationController)
                {
                    (this._controller as SlaveAutoAnimationController).AbortAnimationSlaving();
                }
            }

            if (animationCompleteState == null)
            {
                this._controller.SetVisualState(visualStateName, null, null, playTransition);
            }
            else
            {
                this._controller.SetVisualState(visualStateName, this.OnAnimationComplete, animationCompleteState, playTransition);
            }
        }

        /// <summary>
        /// Returns early when the activity has not changed, so repeated calls with the same value
        /// do not restart the controller's activity or re-register a completion callback.
        /// </summary>
        public void SetActivity(string activity, string animationCompleteActivity = null)
        {
            if (this._currentActivity == activity)
            {
                return;
            }

            this._currentActivity = activity;
            if (animationCompleteActivity == null)
            {
                this._controller.SetActivity(activity, null, animationCompleteActivity);
            }
            else
            {
                this._controller.SetActivity(activity, this.OnAnimationComplete, animationCompleteActivity);
            }
        }

        /// <summary>
        /// A missing type gets an empty list on first registration. Registering the same delegate
        /// twice for one type throws rather than adding a duplicate, which would make it fire
        /// twice.
        /// </summary>
        public void RegisterEventListener(string type, AnimationEventListener listener)
        {
            if (!_eventListeners.ContainsKey(type))
            {
                _eventListeners.Add(type, new List<AnimationEventListener>());
            }
            if (!_eventListeners[type].Contains(listener))
            {
                _eventListeners[type].Add(listener);
            }
            else
            {
                throw new Exception("AnimationEventListener already registered!");
            }
        }

        /// <summary>
        /// Unknown types and unregistered listeners are ignored silently.
        /// </summary>
        public void UnRegisterEventListener(string type, AnimationEventListener listener)
        {
            if (_eventListeners.ContainsKey(type))
            {
                if (_eventListeners[type].Contains(listener))
                {
                    _eventListeners[type].Remove(listener);
                }
            }
        }

        /// <summary>
        /// Iterates over an array copy of the listener list, so a listener that unregisters itself
        /// or others during the event does not break the loop. Types with no listeners do nothing.
        /// </summary>
        public void FireEvent(string type, Dictionary<string, string> data)
        {
            if (_eventListeners.ContainsKey(type))
            {
                foreach (var listener in _eventListeners[type].ToArray())
                {
                    listener(data);
                }
            }
        }

        /// <summary>
        /// Requires the owner's renderer to be a MeshRenderModule with state info for its current
        /// state; otherwise the result is ignored.
        /// </summary>
        private void OnAnimationComplete(CallbackResult result)
        {
            if (this.Owner == null || this.Owner.Renderer == null || !(this.Owner.Renderer is MeshRenderModule))
            {
                return;
            }

            var stateInfo = (this.Owner.Renderer as MeshRenderModule).GetStateInfo(this.Owner.Renderer.State);
            if (stateInfo == null)
            {
                return;
            }

            // The state change goes through when the current state is interruptable, or when the
            // completed target equals the state's NextState. Example: a non-interruptable state
            // whose NextState is "idle" accepts a completion carrying "idle" but ignores one
            // carrying "walk".
            if (stateInfo.Interruptable || result.AdditionalInfo == stateInfo.NextState)
            {
                // Only FINISHED or GOAL_REACHED results change the state. The name "default"
                // becomes null, which clears the renderer state instead of naming a state.
                if (result.AnimResult == AnimationResult.FINISHED || result.AnimResult == AnimationResult.GOAL_REACHED)
                {
                    this.Owner.Renderer.State = result.AdditionalInfo == "default" ? null : result.AdditionalInfo;
                }
            }
        }
    }
}
