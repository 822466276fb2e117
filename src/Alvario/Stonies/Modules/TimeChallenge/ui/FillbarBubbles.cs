/*
 * Scrolls a bubble texture vertically by shifting its UV rect each frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.Modules.TimeChallenge.ui
{
	public class FillbarBubbles : MonoBehaviour
	{
		public RawImage ImgBubbles;

		public float FloatingSpeed;

		private void Update()
		{
			// Once y reaches -0.5 it snaps back to 0; at speed -0.01 that gives a 50-frame loop.
			float num = ((!(ImgBubbles.uvRect.y <= -0.5f)) ? (ImgBubbles.uvRect.y + FloatingSpeed) : 0f);
			ImgBubbles.uvRect = new Rect(ImgBubbles.uvRect.x, num, ImgBubbles.uvRect.width, ImgBubbles.uvRect.height);
		}
	}
}
