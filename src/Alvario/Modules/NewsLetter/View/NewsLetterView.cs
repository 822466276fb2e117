using System;
using System.Collections.Generic;
using Alvario.Modules.NewsLetter.Model;
using UnityEngine;

namespace Alvario.Modules.NewsLetter.View
{
    // The newsletter popup: Initialize hands it the news groups (Data), ClickClose tells the module,
    // which listens to OnClickClose.
    public class NewsLetterView : MonoBehaviour
    {
        public event Action OnClickClose;

        protected ICollection<INewsGroupData> Data { get; private set; }

        public void Initialize(ICollection<INewsGroupData> data)
        {
            Data = data ?? new List<INewsGroupData>();
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ClickClose()
        {
            Hide();
            if (OnClickClose != null)
            {
                OnClickClose();
            }
        }
    }
}
