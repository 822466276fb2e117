/*
 * Pages an IPagedList from a scrollbar swipe. Dragging above 0.8 or below 0.2 steps forward or
 * back and sets a slide flag on the animator. Update clears that flag once the slide state plays,
 * recentres the bar at 0.5 and returns to Idle. UpdateData must supply the list before a swipe
 * reaches OnChangePage.
 */
using GalsaNia.Core.Helper;
using UnityEngine;
using UnityEngine.UI;

public class SwipebarViewModel : MonoBehaviour
{
	public Animator _hanldeAnimator;
	public Scrollbar _scrollbar;

	private IPagedList _data;

	public int SelectedIndex { get; set; }

	private void Update()
	{
		// Clearing the flag and snapping the bar back lets the next swipe trigger again.
		if (_hanldeAnimator.GetCurrentAnimatorStateInfo(0).IsName("SlideFromRight"))
		{
			_hanldeAnimator.SetBool("SlideFromRight", false);
			_scrollbar.value = 0.5f;
		}

		if (_hanldeAnimator.GetCurrentAnimatorStateInfo(0).IsName("SlideFromLeft"))
		{
			_hanldeAnimator.SetBool("SlideFromLeft", false);
			_scrollbar.value = 0.5f;
		}

		if (_scrollbar.value == 0.5f)
		{
			_hanldeAnimator.Play("Idle");
		}

		// The bar is locked while the animator moves into ShowSwipe.
		if (_hanldeAnimator.GetNextAnimatorStateInfo(0).IsName("ShowSwipe"))
		{
			_scrollbar.interactable = false;
		}
		else
		{
			_scrollbar.interactable = true;
		}
	}

	/// <summary>
	/// 監聽滑動條的事件
	/// </summary>
	/// <param name="scrollbar"></param>
	public void OnChangePage(Scrollbar scrollbar)
	{
		if (_hanldeAnimator != null)
		{
			// 滑動bar更新page
			if (scrollbar.value > 0.8f && !_hanldeAnimator.GetBool("SlideFromRight") 
				                       && !_hanldeAnimator.GetBool("SlideFromLeft"))
			{
				// A swipe is ignored while either slide flag is set. On the last page the slide
				// still plays without paging.
				if (_data.HasNextPage)
				{
					_data.NextPage();
				}

				_hanldeAnimator.SetBool("SlideFromRight", true);
				_hanldeAnimator.SetBool("ShowSwipe", false);
			}
			else if (scrollbar.value < 0.2f && !_hanldeAnimator.GetBool("SlideFromLeft") 
				                            && !_hanldeAnimator.GetBool("SlideFromRight"))
			{
				if (_data.HasPreviousPage)
				{
					_data.PreviousPage();
				}
				
				_hanldeAnimator.SetBool("SlideFromLeft", true);
				_hanldeAnimator.SetBool("ShowSwipe", false);
			}
		}
	}

	public void UpdateData(IPagedList data)
	{
		_data = data;
	}
}
