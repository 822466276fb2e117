namespace GalsaNia.Quatatia.Modules.Effects
{
	using System;
	using System.Linq;
	using GalsaNia.Core.Game;
	using GalsaNia.Quatatia.Helper;
	using UnityEngine;

	/// <summary>
	/// Time state provider.
	/// </summary>
	public class TimeStateProvider : IScrollingMessageStateProvider
	{
		/// <summary>
		/// Feeds a countdown label and its position from a time provider's owner.
		/// </summary>
		private readonly ITimeProvider _subject;

		/// <summary>
		/// Initializes a new instance of the <see cref="TimeStateProvider"/> class.
		/// </summary>
		/// <param name="subject">Subject.</param>
		public TimeStateProvider(ITimeProvider subject) {
			_subject = subject;
		}

		/// <summary>
		/// Gets the text.
		/// </summary>
		/// <value>The text.</value>
		public string Text
		{
			get
			{
				var targetTime = _subject.CompletionTime;
				if (targetTime == null)
				{
					return string.Empty;
				}
				// Negative remaining time is clamped to 0 so an overdue timer shows zero instead
				// of a negative span.
				return DateUtils.timeSpanString(targetTime.GetRemainingSeconds() < 0 ? 0 : targetTime.GetRemainingSeconds(), true);
			}
		}

		/// <summary>
		/// Gets the cell.
		/// </summary>
		/// <value>The cell.</value>
		public Cell Cell
		{
			get { return _subject.Owner.Spatial.Cell; }
		}

		/// <summary>
		/// Gets the world position.
		/// </summary>
		/// <value>The world position.</value>
		public Vector3 WorldPosition
		{
			get
			{
				Vector3 corners = new Vector3();
				foreach (var c in _subject.Owner.Spatial.OccupiedCells)
				{
					// Cell (x,y) maps to world (x+0.5, 2, -y-0.5): the cell centre at height 2,
					// with grid Y running along -Z.
					corners += new Vector3(c.X + 0.5f, 2, -c.Y - 0.5f);
				}
				// Averages the cell centres; cells (0,0) and (1,0) give (1, 2, -0.5). An empty
				// cell list divides by zero and gives NaN.
				corners /= _subject.Owner.Spatial.OccupiedCells.Count();
				return corners;
			}
		}


		/// <summary>
		/// Occurs when kill.
		/// </summary>
		event EventHandler IScrollingMessageStateProvider.Kill
		{
			add
			{
				KillInvoker += value;
			}
			remove
			{
				KillInvoker -= value;
			}
		}

		/// <summary>
		/// Occurs when kill invoker.
		/// </summary>
		private event EventHandler KillInvoker;

		/// <summary>
		/// Raises the kill event.
		/// </summary>
		protected virtual void OnKill()
		{
			EventHandler handler = KillInvoker;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Destroy manually.
		/// </summary>
		public void End()
		{
			// Raises Kill so listeners remove the message; nothing is destroyed here.
			OnKill();
		}
	}
}
