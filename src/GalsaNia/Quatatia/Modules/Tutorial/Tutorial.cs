/*
 * Moves a tutorial through its steps in order of their Step number. Activate loads the first
 * unfulfilled step, and each step's fulfilled event loads the next unfulfilled one; when none is
 * left, the tutorial marks itself fulfilled and raises OnFinish. Only the current step's events
 * are hooked, and they are passed on as the tutorial's own events. SetTutorialSteps must be called
 * before Activate or IsActive, since both read the step list.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class Tutorial : ITutorial
    {
        /// <summary>
        /// Deferred OrderBy query over the given sequence, sorted again every time it is
        /// enumerated.
        /// </summary>
        private IEnumerable<TutorialStep> _steps;
        private bool _activated;

        #region ITutorial

        public TutorialStep CurrentStep { get; private set; }

        public IEnumerable<TutorialFulfilledAction> FulfilledActions { get; private set; }

        public string Name { get; private set; }

        public bool Fulfilled { get; private set; }

        /// <summary>
        /// True once at least one step is fulfilled while the tutorial itself is not.
        /// </summary>
        public bool IsActive { get { return _steps.Any(e => e.Fulfilled) && !Fulfilled; } }

        /// <summary>
        /// Paused when there is no current step or its Text is exactly empty. A null Text counts as
        /// not paused.
        /// </summary>
        public bool Paused { get { return !(CurrentStep != null && CurrentStep.Text != string.Empty); } }

        public event TutorialProgressed OnProgress;

        public event TutorialStepFulfilled OnStepFulfilled;

        public event TutorialStepProgressed OnStepProgressed;

        public event TutorialFinished OnFinish;

        public event TutorialTextChanged OnTextChanged;

        #endregion

        public Tutorial(string identifier, bool fulfilled)
        {
            Name = identifier;
            Fulfilled = fulfilled;
        }

        public void SetFulfilledActions(IEnumerable<TutorialFulfilledAction> actions)
        {
            this.FulfilledActions = actions;
        }

        public void SetTutorialSteps(IEnumerable<TutorialStep> tutorialSteps)
        {
            // Example: steps given as 2, 0, 1 are walked as 0, 1, 2.
            _steps = tutorialSteps.OrderBy(step => step.Step);
        }

        public void Activate()
        {
            // Later calls do nothing, so the first step is never hooked twice.
            if (!_activated)
            {
                _activated = true;

                LoadNextStep();
            }
        }

        private void LoadNextStep()
        {
            // Fulfilled steps are skipped. Example: with steps 0 and 1 already done, loading
            // starts at step 2.
            TutorialStep nextStep = _steps.FirstOrDefault(each => !each.Fulfilled);

            // Unhooks the previous step so its later events no longer advance this tutorial.
            if (CurrentStep != null)
            {
                CurrentStep.OnProgress -= StepProgressed;
                CurrentStep.OnFullfilled -= StepFulfilled;
                CurrentStep.OnTextChanged -= StepTextChanged;
            }
            CurrentStep = nextStep;

            // No unfulfilled step is left, so CurrentStep becomes null and only OnFinish is
            // raised, not OnProgress.
            if (nextStep == null)
            {
                TutorialFulfilled();
            }
            else
            {
                nextStep.OnProgress += StepProgressed;
                nextStep.OnFullfilled += StepFulfilled;
                nextStep.OnTextChanged += StepTextChanged;
                nextStep.Activate();

                if (OnProgress != null)
                {
                    OnProgress(this, new TutorialEventArgs(this));
                }
            }
        }

        private void TutorialFulfilled()
        {
            Fulfilled = true;

            if (OnFinish != null)
            {
                OnFinish(this, new TutorialEventArgs(this));
            }
        }

        private void StepFulfilled(object sender, TutorialStepEventArgs args)
        {
            if (OnStepFulfilled != null)
            {
                OnStepFulfilled(this, new TutorialEventArgs(this, args.Step));
            }

            // OnStepFulfilled fires before the next step loads, so handlers still see the
            // fulfilled step as CurrentStep.
            LoadNextStep();
        }

        private void StepProgressed(object sender, TutorialStepEventArgs args)
        {
            if (OnProgress != null)
            {
                OnProgress(this, new TutorialEventArgs(this));
            }

            // Silent progress still raises OnProgress but not OnStepProgressed.
            if (!args.Silent && OnStepProgressed != null)
            {
                OnStepProgressed(this, new TutorialEventArgs(this, args.Step));
            }
        }

        private void StepTextChanged(object sender, TutorialStepEventArgs args)
        {
            if (OnTextChanged != null)
            {
                OnTextChanged(this, new TutorialEventArgs(this, args.Step));
            }
        }
    }
}
