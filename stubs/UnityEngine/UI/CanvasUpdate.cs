// Part of the Unity engine stand-in: the canvas rebuild queue (no rendering; queued elements are rebuilt when the queue is run).
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

	public interface ICanvasElement
	{
		void Rebuild(CanvasUpdate executing);
		Transform transform { get; }
		void LayoutComplete();
		void GraphicUpdateComplete();
		bool IsDestroyed();
	}

	public class CanvasUpdateRegistry
	{
		private static readonly CanvasUpdateRegistry _instance = new CanvasUpdateRegistry();
		private readonly List<ICanvasElement> _layoutQueue = new List<ICanvasElement>();
		private readonly List<ICanvasElement> _graphicQueue = new List<ICanvasElement>();

		public static CanvasUpdateRegistry instance { get { return _instance; } }

		public static void RegisterCanvasElementForLayoutRebuild(ICanvasElement element) { TryRegisterCanvasElementForLayoutRebuild(element); }

		public static bool TryRegisterCanvasElementForLayoutRebuild(ICanvasElement element)
		{
			if (element == null || _instance._layoutQueue.Contains(element)) return false;
			_instance._layoutQueue.Add(element);
			return true;
		}

		public static void RegisterCanvasElementForGraphicRebuild(ICanvasElement element)
		{
			if (element != null && !_instance._graphicQueue.Contains(element)) _instance._graphicQueue.Add(element);
		}

		public static void UnRegisterCanvasElementForRebuild(ICanvasElement element)
		{
			_instance._layoutQueue.Remove(element);
			_instance._graphicQueue.Remove(element);
		}

		/// <summary>
		/// Always false, even while PerformUpdate runs, unlike Unity, which reports true during a
		/// layout or graphic rebuild.
		/// </summary>
		public static bool IsRebuildingLayout() { return false; }
		public static bool IsRebuildingGraphics() { return false; }

		// Runs the queued rebuilds as the canvas would before drawing a frame.
		public static void PerformUpdate()
		{
			var layout = _instance._layoutQueue.ToArray();
			_instance._layoutQueue.Clear();
			for (var step = CanvasUpdate.Prelayout; step <= CanvasUpdate.PostLayout; step++)
				foreach (var element in layout)
					if (element != null && !element.IsDestroyed()) element.Rebuild(step);
			foreach (var element in layout)
				if (element != null && !element.IsDestroyed()) element.LayoutComplete();
			var graphics = _instance._graphicQueue.ToArray();
			_instance._graphicQueue.Clear();
			for (var step = CanvasUpdate.PreRender; step <= CanvasUpdate.LatePreRender; step++)
				foreach (var element in graphics)
					if (element != null && !element.IsDestroyed()) element.Rebuild(step);
			foreach (var element in graphics)
				if (element != null && !element.IsDestroyed()) element.GraphicUpdateComplete();
		}
	}
}
