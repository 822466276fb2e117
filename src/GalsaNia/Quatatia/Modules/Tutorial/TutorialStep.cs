/*
 * Holds one tutorial step's display data (headline, text, active and inactive buttons,
 * drag-and-drop pointers) and ties its completion to a condition. Events from the condition drive
 * the step: progress runs each action's onProgress and raises OnProgress, and fulfilment reverts
 * each action, sets Fulfilled and raises OnFullfilled. Activate starts the condition and then
 * executes each action. Actions must be set before Activate or any condition event, because those
 * loops enumerate it without a null check.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
	using System.Collections.Generic;

	public class TutorialStep
	{
		public delegate void TutorialStepFullfilled(object sender, TutorialStepEventArgs args);
		public delegate void TutorialStepProgressed(object sender, TutorialStepEventArgs args);
		public delegate void TutorialStepTextChanged(object sender, TutorialStepEventArgs args);

		public event TutorialStepProgressed OnProgress;
		public event TutorialStepFullfilled OnFullfilled;
		public event TutorialStepTextChanged OnTextChanged;

		private string _headline;
		private string _text;
		private IEnumerable<TutorialActiveButton> _tutorialButtons;
		private IEnumerable<string> _inactiveTutorialButtons;
		private IEnumerable<Alvario.Stonies.Modules.Tutorial.DragAndDropPointerConfig> _dragAndDropPointers;

		private GalsaNia.Quatatia.Modules.Tutorial.Conditions.ICondition _condition;

		public string StepID { get; private set; }

		public int Step { get; private set; }

		public bool Fulfilled { get; private set; }

		public IEnumerable<GalsaNia.Quatatia.Modules.Tutorial.TutorialStepAction> Actions { get; set; }

		public bool TextShowsMenuButtons { get; set; }

		public string Headline { get { return _headline; } }

		public string Text { get { return _text; } }

		public IEnumerable<TutorialActiveButton> TutorialButtons { get { return this._tutorialButtons; } }
		public IEnumerable<string> InactiveTutorialButtons { get { return _inactiveTutorialButtons; } }
		public IEnumerable<Alvario.Stonies.Modules.Tutorial.DragAndDropPointerConfig> DragAndDropPointers { get { return _dragAndDropPointers; } }

		/// <summary>
		/// Only the id, number, texts and fulfilled flag are set here. Buttons, pointers, actions
		/// and the condition are attached afterwards through their setters.
		/// </summary>
		public TutorialStep(string stepID, int step, string headline = "", string text = "", bool fulfilled = false)
		{
			StepID = stepID;
			Step = step;
			Fulfilled = fulfilled;
			_headline = headline;
			_text = text;
		}

		/// <summary>
		/// The fields are stored before OnTextChanged is raised, so handlers that read Headline and
		/// Text see the new values.
		/// </summary>
		protected void SetTexts(string headline, string text)
		{
			_headline = headline;
			_text = text;
			if (OnTextChanged != null)
				OnTextChanged(this, new TutorialStepEventArgs(this));
		}

		public void SetTutorialButtons(IEnumerable<TutorialActiveButton> buttons)
		{
			this._tutorialButtons = buttons;
		}

		public void SetInactiveTutorialButtons(IEnumerable<string> buttons)
		{
			_inactiveTutorialButtons = buttons;
		}

		/// <summary>
		/// The setter unhooks the old condition before hooking the new one, so a replaced condition
		/// no longer drives this step. Assigning the same instance again unhooks and re-hooks it,
		/// so its handlers are not attached twice. Null detaches the step from any condition.
		/// </summary>
		public virtual GalsaNia.Quatatia.Modules.Tutorial.Conditions.ICondition Condition
		{
			get
			{
				return _condition;
			}
			set
			{
				if (_condition != null)
				{
					_condition.OnProgress -= _condition_OnProgress;
					_condition.OnFullfilled -= _condition_OnFullfilled;
				}

				_condition = value;
				
				if (_condition != null)
				{
					_condition.OnProgress += _condition_OnProgress;
					_condition.OnFullfilled += _condition_OnFullfilled;
				}
			}
		}

		public Alvario.Stonies.Modules.Hints.HintManager.RenderTypes ForcePosition { get; set; }

		/// <summary>
		/// The condition is activated before the actions run.
		/// </summary>
		public virtual void Activate()
		{
			if (Condition != null)
				Condition.Activate();

			foreach (var action in Actions)
				action.execute();
		}

		/// <summary>
		/// Actions are reverted before Fulfilled is set and listeners are told, so those listeners
		/// see the state after the actions are undone.
		/// </summary>
		protected void StepFulfilled()
		{
			foreach (var action in Actions)
				action.revert();

			Fulfilled = true;

			if (OnFullfilled != null)
				OnFullfilled(this, new TutorialStepEventArgs(this));
		}

		protected void StepProgressed()
		{
			foreach (var action in Actions)
				action.onProgress();

			if (OnProgress != null)
				OnProgress(this, new TutorialStepEventArgs(this));
		}

		/// <summary>
		/// Raises OnProgress marked Silent and skips the actions' onProgress, unlike
		/// StepProgressed.
		/// </summary>
		protected void SilentStepProgressed()
		{
			if (OnProgress != null)
				OnProgress(this, new TutorialStepEventArgs(this)
				{
					Silent = true
				});
		}

		private void _condition_OnFullfilled(object sender, GalsaNia.Quatatia.Modules.Tutorial.Conditions.ConditionEventArgs args)
		{
			StepFulfilled();
		}

		private void _condition_OnProgress(object sender, GalsaNia.Quatatia.Modules.Tutorial.Conditions.ConditionEventArgs args)
		{
			StepProgressed();
		}

		/// <summary>
		/// The list is kept by reference, not copied.
		/// </summary>
		public void SetDragAndDropPointers(List<Alvario.Stonies.Modules.Tutorial.DragAndDropPointerConfig> dragAndDropPointers)
		{
			this._dragAndDropPointers = dragAndDropPointers;
		}
	}
}
