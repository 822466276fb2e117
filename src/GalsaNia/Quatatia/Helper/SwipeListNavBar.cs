/*
 * Shows one navigation point per page of a swipe list as children of its own GameObject. It hides
 * a nav bar object, by default its parent, when there are fewer than two pages, unless DontDisable
 * is set. Assigning List moves the page-change subscription from the old provider to the new one,
 * and UpdateNavBar must be called again whenever the page count changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Helper;
using GalsaNia.Core.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    public class SwipeListNavBar : MonoBehaviour
    {
        public UnityEngine.GameObject NavPointPrefab;
        public int ToggleGroup = 10;
        public GameObject NavBarToDisable;
        public bool DontDisable = false;

        private ISwipeListContentProvider _list;
        private List<GameObject> _navPoints;
        private LayoutGroup _layoutGroup;

        public ISwipeListContentProvider List
        {
            get { return _list; }
            set
            {
                if (_list != null)
                {
                    _list.OnSubsetChanged -= OnPageChanged;
                }
                _list = value;
                _list.OnSubsetChanged += OnPageChanged;
            }
        }

        void Awake()
		{
			_layoutGroup = GetComponent<UnityEngine.UI.LayoutGroup>();
		}

        /// <summary>
        /// Rebuilds the points from scratch on every call: it destroys the old ones, adds one per
        /// page and selects the first point's Toggle.
        /// </summary>
        public void UpdateNavBar()
        {
            if (!DontDisable)
            {
                // Falls back to the parent object, so the parent must exist when no nav bar object
                // is assigned.
                if (NavBarToDisable == null)
                {
                    NavBarToDisable = transform.parent.gameObject;
                    GalsaNia.Core.Utils.Logger.Log("[NavBar] Add the navBar gameObject", LogLevel.Info);
                }
                // With fewer than two pages, the bar is hidden and no points are built or removed.
                if (List.PageCount < 2)
                {
                    NavBarToDisable.gameObject.SetActive(false);
                    return;
                }
                if (!NavBarToDisable.gameObject.activeSelf)
                    NavBarToDisable.gameObject.SetActive(true); 
            }

            if (_navPoints == null)
                _navPoints = new List<GameObject>();
            else if (_navPoints.Count > 0)
            {
                foreach (var item in _navPoints)
                {
                    NGUITools.Destroy(item);    
                }
                _navPoints =new List<GameObject>();
            }

            for (var i = 0; i < List.PageCount; i++)
            {
                var navPoint = NGUITools.AddChild(gameObject, NavPointPrefab);
                _navPoints.Add(navPoint);
            }

            if (_navPoints.Count > 0)
            {
                var toggle = _navPoints[0].GetComponent<Toggle>();
                toggle.Select();
            }
            else
            {
                // Reached only with zero pages, which requires DontDisable; a single point is
                // still added.
                var navPoint = NGUITools.AddChild(gameObject, NavPointPrefab);
                _navPoints.Add(navPoint);
            }
        }

        private void OnNavButtonClicked(GameObject go)
        {
            
            if (gameObject.activeInHierarchy)
            {
                List.JumpToPage(_navPoints.IndexOf(go));
            }
        }

        private void OnPageChanged(object sender, EventArgs e)
        {
        }
    }
}
