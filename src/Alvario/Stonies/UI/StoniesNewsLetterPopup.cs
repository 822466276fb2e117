/*
 * Newsletter popup with a set of named group views, of which only the "News" group is ever filled.
 * Awake subscribes to close and toggle messages on the message bus. Show activates the popup and
 * modal overlay and loads the "News" category. ChangeCategory copies that category's entities into
 * its group view. The toggle message lets page layouts hide the popup while images download and
 * show it again afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Services;
using Alvario.Modules.Core;
using Alvario.Modules.NewsLetter;
using Alvario.Modules.NewsLetter.Model;
using Alvario.Modules.NewsLetter.View;
using Alvario.Various;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.UI
{

    public class StoniesNewsLetterPopup : NewsLetterView
    {

        /// <summary>
        /// Serializable key and group-view pair, so the inspector can list the groups.
        /// ChangeCategory matches the keys against category names.
        /// </summary>
        [Serializable]
        protected class GroupPair : StringObjectPair<StoniesNewsGroupView>
        {
        }

        [SerializeField]
        protected List<GroupPair> Groups = new List<GroupPair>();

        public ToggleGroup CategoryToggleGroup;

        /// <summary>
        /// Subscribes in Awake, so the popup reacts to these messages even while hidden, as long as
        /// Awake has run.
        /// </summary>
        private void Awake()
        {
            var msgBus = ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>();
            msgBus.Subscribe<CloseNewsPopupMessage>(OnCloseNewsPopup);

            msgBus.Subscribe<ToggleNewsPopupMessage>(OnToggleNewsPopup);
        }


        /// <summary>
        /// Reloads the "News" category on every Show, so it always displays the current Data.
        /// </summary>
        public override void Show()
        {
            gameObject.SetActive(true);
            PopupManager.Instance.ModalOverlay.gameObject.SetActive(true);
            ChangeCategory("News");
        }

        public override void Hide()
        {
            gameObject.SetActive(false);
            PopupManager.Instance.ModalOverlay.gameObject.SetActive(false);
        }

        public void ChangeCategory(string category)
        {
            var pair = Groups.Find(o => string.Equals(o.Key, category));


            if (pair == null)
                return;

            // Only "News" gets past this point. Any other category with a matching pair returns
            // without changing the view.
            if (!string.Equals(category, "News"))
                return;

            Groups.ForEach(g => g.Obj.gameObject.SetActive(false));
            pair.Obj.gameObject.SetActive(true);

            // Finds the data group whose Id, as text, equals the category name. If none matches,
            // the view is switched but keeps its old pages.
            var group = Data.ToList().Find(d => string.Equals(d.Id.ToString(), category));

            if (group != null)
            {
                ICollection<INewsPageData> list = new List<INewsPageData>();

                foreach (var item in group.NewsEntities)
                {
                    // Entities that are not INewsPageData are added as null.
                    list.Add(item as INewsPageData);
                }

                pair.Obj.Refresh(list);
            }
        }

        public void OnCloseNewsPopup(CloseNewsPopupMessage msg)
        {
            ClickClose();
        }

        /// <summary>
        /// True shows the popup and false hides it, so the Show path also reloads the "News"
        /// category.
        /// </summary>
        private void OnToggleNewsPopup(ToggleNewsPopupMessage msg)
        {
            if (msg.Toggle)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
    }
}
