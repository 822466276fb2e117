/*
 * Keeps at most one tooltip on screen: ShowToolTip destroys the current one, loads the view prefab
 * named by the config, fills it, and at the end of the frame moves it inside the canvas rectangle.
 * HideToolTip destroys the view and tells its trigger through NotifyHidden, which clears the
 * trigger's state without calling back here. Instance falls back to searching the scene when Awake
 * has not run yet.
 */
using System.Collections;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.ToolTips
{
	public class ToolTipManager : MonoBehaviour
	{
		private static ToolTipManager instance;

		private BaseToolTipView _currentToolTip;
        
        public RectTransform CanvasRect;

        private bool _screenInited;
        private Rect _screenRect;
		
		public void ShowToolTip(IToolTipConfig config, Vector3 position)
		{
			if (!_screenInited)
			{
				// The canvas rectangle is read once, on the first call; later changes to
				// CanvasRect are not picked up.
				_screenRect = new Rect(CanvasRect.anchoredPosition.x, CanvasRect.anchoredPosition.y, CanvasRect.sizeDelta.x, CanvasRect.sizeDelta.y);
				_screenInited = true;
			}
			HideToolTip();
			// In drag and drop mode no tooltip is made, and the trigger is told so that it does
			// not stay marked as displayed.
			if (!(ServiceLocator.Instance.GetService<IInputManager>().GetCurrentInputMode() is DragDropInputMode))
			{
				GameObject toolTipObject = (GameObject)Instantiate(Resources.Load ("Prefabs/UI/ToolTips/" + config.PrefabName));
				var toolTipView = toolTipObject.GetComponent<BaseToolTipView>();
                
                // Passing false keeps the prefab's local layout values instead of its world
                // position.
                toolTipObject.transform.SetParent(gameObject.transform, false);
                _currentToolTip = toolTipView;
                toolTipObject.gameObject.SetActive(true);
                toolTipView.SetData(config);
                RepositionToolTip(position);
			}else{
				if(config.Trigger != null)
				{
					config.Trigger.NotifyHidden();
				}
			}
		}


        private Vector2 ToScreenPoint(Vector2 pos)
        {
            // Scales screen pixels into canvas units: with a canvas 1024 wide on a 2048-pixel
            // screen, x 1000 becomes 500.
            return new Vector2(pos.x * (_screenRect.width / Screen.width),pos.y * (_screenRect.height / Screen.height));
        }

        private void RepositionToolTip(Vector2 pos)
        {
            StartCoroutine(_PlaceToolTip(ToScreenPoint(pos)));
        }

        private IEnumerator _PlaceToolTip(Vector2 pos)
        {
            // The tooltip is placed at the end of the frame so the layout has set its size before
            // it is clamped; one hidden meanwhile is left alone.
            yield return new WaitForEndOfFrame();
            if (_currentToolTip != null)
            {
                _currentToolTip.RectTransform.anchoredPosition = KeepInBounds(pos, _currentToolTip.RectTransform.sizeDelta, _screenRect);
            }
        }

        /// <summary>
        /// Treats pos as the tooltip's lower-left corner. The right and top checks run last, so a
        /// tooltip wider than the screen ends flush right: with a screen from 0 to 1000, pos.x -10
        /// and width 1200, x becomes 0 and then -200.
        /// </summary>
        public static Vector2 KeepInBounds(Vector2 pos, Vector2 size, Rect screen)
        {
            var output = new Vector2(pos.x,pos.y);
            if (pos.x < screen.xMin)
            {
                output.x = screen.xMin;
            }

            if (pos.x + size.x > screen.xMax)
            {
                output.x = screen.xMax - size.x;
            }

            if (pos.y < screen.yMin)
            {
                output.y = screen.yMin;
            }

            if (pos.y + size.y > screen.yMax)
            {
                output.y = screen.yMax - size.y;
            }

            return output;
        }

		public void HideToolTip()
		{
			if (_currentToolTip != null)
			{
				if (_currentToolTip.GetData().Trigger != null)
				{
					_currentToolTip.GetData().Trigger.NotifyHidden();
				}
				Destroy(_currentToolTip.gameObject);
				_currentToolTip = null;
			}
		}


		private void Awake()
		{
			instance = this;
		}

		public static ToolTipManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<ToolTipManager>();
				}
				return instance;
			}
		}
	}
}
