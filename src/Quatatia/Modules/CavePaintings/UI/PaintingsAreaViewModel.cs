/*
 * Shows a theme's paintings in a swipe list and scrolls to a painting when asked. Refresh keeps
 * the current page across data updates unless a new painting id is to be highlighted. A
 * ShowPaintingMessage jumps to its painting once data has been set.
 */
using UnityEngine;
using Quatatia.Modules.CavePaintings.Paintings;
using GalsaNia.Quatatia.Helper;
using System.Collections.Generic;
using Quatatia.Modules.CavePaintings.Messages;
using System;

namespace Quatatia.Modules.CavePaintings.UI
{
	public class PaintingsAreaViewModel : ViewModelBehavior
	{
		public SwipeListConfig ListConfig;
		private SwipeListContentProvider<PaintingViewModel, VOPainting> _pageContentProvider;
		private string _paintingToHighlight;

		List<VOPainting> _currentPaintings;

		protected override void Init()
		{
			base.Init();
			AddSubscribtionForCleanup(_bus.Subscribe<ShowPaintingMessage>(OnShowPainting));
		}

		public override void OnAwake()
		{
			base.OnAwake();

			if (_pageContentProvider == null)
				_pageContentProvider = new SwipeListContentProvider<PaintingViewModel, VOPainting>(ListConfig)
				{
					UpdateDelegate = UpdateEntry,
					ResetDelegate = ResetEntry
				};
		}

		public void Refresh(List<VOPainting> paintings, string paintingToHighlight = null)
		{
			_currentPaintings = paintings;
			var prevIndex = _pageContentProvider.CurrentPageIndex;
			_pageContentProvider.UpdateData(paintings);
			ListConfig.UpdateDataProvider(_pageContentProvider);

			// Jumps only for an id that differs from the last highlighted one. Otherwise the
			// previous page is restored if it still exists; for example, page 3 is kept only when
			// there are at least 4 pages.
			if (!string.IsNullOrEmpty(paintingToHighlight) && _paintingToHighlight != paintingToHighlight)
			{
				_paintingToHighlight = paintingToHighlight;
				_pageContentProvider.JumpToItem(FindData);
			}
			else if (prevIndex < _pageContentProvider.PageCount)
			{
				_pageContentProvider.JumpToPage(prevIndex);
			}
		}

		bool FindData(VOPainting painting)
		{
			return painting.Id == _paintingToHighlight;
		}

		void UpdateEntry(PaintingViewModel vm, VOPainting data, int index)
		{
			vm.Data = data;
		}

		void ResetEntry(PaintingViewModel vm, int index)
		{
			vm.Data = null;
		}

		void OnShowPainting(ShowPaintingMessage msg)
		{
			// Messages that arrive before the first Refresh are ignored.
			if (_currentPaintings != null)
			{
				_paintingToHighlight = msg.PaintingId;
				_pageContentProvider.JumpToItem(FindData);
			}
		}
	}
}
