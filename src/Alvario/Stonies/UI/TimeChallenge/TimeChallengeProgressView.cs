/*
 * Fills a row of epoch milestones and two fill bars to show a time challenge's progress.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using Alvario.Scripts.UI;

namespace Alvario.Stonies.UI.TimeChallenge
{
	public class TimeChallengeProgressView : MonoBehaviour
	{
		[System.Serializable]
		public class Milestone
		{
			[SerializeField]
			public Image ImgIcon;
			[SerializeField]
			public Image ImgCheckMark;
			[SerializeField]
			public Text TxtEpoch;
		}

		public List<Milestone> Milestones;

		public Fillbar Bar1;
		public Fillbar Bar2;

		public void Initialize(float progress, int milestonesReached, int startEpoch)
		{
			// Story tasks are ordered by Id, so index epoch minus one picks that epoch's task. For
			// example, with startEpoch 3, milestone 0 uses storyTasks[2].
			var storyTasks = ServiceLocator.Instance.GetService<IStoryTaskManager>().GetStoryTasks().OrderBy(s => s.Id).ToList();

				for (var i = 0; i < Milestones.Count; i++)
				{
					// Milestone i counts as reached when i is at most milestonesReached. With 1
					// reached, the first two milestones show check marks and white icons.
					var reached = i < milestonesReached + 1;
					Milestones[i].TxtEpoch.text = Loca.Get("popup_epoch").Replace("{0}", (i + startEpoch).ToString());
					Milestones[i].ImgCheckMark.gameObject.SetActive(reached);
					Milestones[i].ImgIcon.sprite = IconUtils.GetIcon(storyTasks[i + startEpoch - 1].Icon);
					Milestones[i].ImgIcon.color = reached ? Color.white : new Color(0.992156862745098f, 0.8431372549019608f, 0.6431372549019608f, 0.5176470588235295f);
				}

			// With 0 milestones reached, the first bar shows the progress. With 1, the first bar
			// is full and the second shows the progress. With more, both bars are full.
			if (milestonesReached == 0)
			{
				this.Bar1.Value = progress;
				this.Bar2.Value = 0;
			}
			else if (milestonesReached == 1)
			{
				this.Bar1.Value = 1f;
				this.Bar2.Value = progress;

			}
			else
			{
				this.Bar1.Value = 1f;
				this.Bar2.Value = 1f;
			}
		}
	}
}
