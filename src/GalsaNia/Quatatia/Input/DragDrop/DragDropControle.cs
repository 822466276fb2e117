/*
 * Decides which entities may receive a dragged object and asks for highlight arrows over them.
 * HighlightObjects tests every drag-target module on entities of the GameObject renderer layer. It
 * records in HighlightsShown whether arrows were requested, and DragDropInputMode.ClearArrows
 * checks that flag before clearing them.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Input.DragDrop
{
	public class DragDropControle
	{
		private object _draggedObject;

		public DragDropControle(object draggedObject)
		{
			_draggedObject = draggedObject;
			ShouldScrollAtBorder = true;
		}

		public bool ShouldScrollAtBorder { get; set; }

		public bool HighlightsShown { get; set; }

		protected Core.Game.Entities.IEntityManager EntityManager => ServiceLocator.Instance.GetService<Park.IInstanceManager>().Current.EntityManager;

		public virtual void HighlightObjects()
		{
			var targets = EntityManager.GetEntitiesOfRendererLayer("GameObject")
				.SelectMany(each => each.GetModules<IDragTargetEntityModule>());

			var list = new List<Core.Game.Entities.GameEntity>();
			foreach (var current in targets)
			{
				if (current.MayDrop(_draggedObject))
				{
					list.Add(current.Owner);
				}
			}

			// When no target accepts the object, no message is sent and HighlightsShown stays
			// unchanged.
			if (list.Count > 0)
			{
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEntityHighlightArrowsMessage(this, list, null, null, false, 0f));
				HighlightsShown = true;
			}
		}
	}
}
