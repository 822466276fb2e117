/*
 * Shows one painting part in one of three states: missing with its part number, hidden while an
 * activation is pending, or its image once added. Part images come from CavePartsRepository. When
 * an image is not yet loaded, Refresh shows a loading object, asks the repository to load the
 * part's theme, and runs again when a matching ResourceMessage arrives. ShowPartAddedEffect ends
 * the pending state and starts the add animation, and OnPartAddedEffectDone resets the animator
 * flag and plays the particle effects.
 */
using UnityEngine.UI;
using GalsaNia.Core.Service;
using GalsaNia.Core.Resources;
using Quatatia.Modules.CavePaintings.PaintingParts;
using GalsaNia.Quatatia.Helper;
using Quatatia.Modules.CavePaintings.Paintings;
using UnityEngine;
using Quatatia.Modules.CavePaintings.Commands;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;

namespace Quatatia.Modules.CavePaintings.UI
{
	public class PaintingPartViewModel : ViewModelBehavior
	{
		public Image ImgPart;
		public GameObject GOActive;
		public GameObject GOMissing;
		public List<Image> ImgBorders;
		public GameObject GOLoading;
		public Text TxtPartNumber;

		public List<ParticleSystem> PartAddedEffects;
		public Animator Animator;

		public int PartNumber;

		PaintingPartData _data;

		public PaintingPartData Data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
				Refresh();
			}
		}

		public void Refresh()
		{
			if (Data == null || !Data.AlreadyAdded)
			{
				GOMissing.SetActive(true);
				GOActive.SetActive(false);
				GOLoading.SetActive(false);
				TxtPartNumber.text = PartNumber.ToString();
				return;
			}
			else if (Data.PendingActivation)
			{
				GOMissing.SetActive(false);
				GOActive.SetActive(false);
				GOLoading.SetActive(false);
				return;
			}
			else
			{
				GOMissing.SetActive(false);
				GOActive.SetActive(true);

				if (!string.IsNullOrEmpty(Data.PartId))
				{
					if (_serviceLocator.GetService<CavePartsRepository>().Contains(Data.PartId))
					{
						Texture2D tex = (Texture2D)_serviceLocator.GetService<CavePartsRepository>().GetEntry(Data.PartId);
						// Wraps the whole texture in a sprite with a centred pivot.
						Sprite mySprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
						ImgPart.sprite = mySprite;
						GOLoading.SetActive(false);
						GOActive.SetActive(true);

						// A PartNumber of 0 leaves the number text as it was.
						if (PartNumber != 0)
							TxtPartNumber.text = PartNumber.ToString();
					}
					else
					{
						GOLoading.SetActive(true);
						GOActive.SetActive(false);
						var template = _serviceLocator.GetService<IPaintingsManager>().GetPaintingTemplateForPart(Data.PartId);
						_serviceLocator.GetService<CavePartsRepository>().LoadTheme(template.Theme);
						// OnResourceLoaded calls Refresh again only for a repository message whose
						// sprite name equals this part's id.
						AddSubscribtionForCleanup(_bus.Subscribe<ResourceMessage>(OnResourceLoaded));
					}
				}
			}
		}

		public void ActivateBorder(int border)
		{
			// The border index must lie within ImgBorders, or the list indexer throws
			// ArgumentOutOfRangeException.
			ImgBorders[border].gameObject.SetActive(true);
		}

		public void DeactivateBorder(int border)
		{
			ImgBorders[border].gameObject.SetActive(false);
		}

		public void ShowPartAddedEffect()
		{
			Data.PendingActivation = false;
			Refresh();
			Animator.SetBool("AddPart", true);
		}

		public void OnPartAddedEffectDone()
		{
			Animator.SetBool("AddPart", false);

			foreach (var effect in PartAddedEffects)
			{
				effect.Play();
			}
		}


		public void OnBuyPart()
		{
			var template = _serviceLocator.GetService<IPaintingsManager>().GetPaintingTemplateForPart(Data.PartId);
			var pm = _serviceLocator.GetService<IPaymentManager>();
			// The part price from the painting template is charged in premium currency. The
			// request runs only when the confirmation popup's callback fires.
			var price = new VOPrice((uint)template.PartPrice, Currency.Premium);

			var request = new BuyPaintingPartRequest(Data.PartId, price);
			request.ShowConfirmationPopup(Loca.Get("buy_paintingpart_popup_title"), Loca.Get("buy_paintingpart_popup_content"), (_ => { pm.ExecuteRequest(request); }), "berateradon", null, false);
		}

		void OnResourceLoaded(ResourceMessage msg)
		{
			if (msg.Sender == _serviceLocator.GetService<CavePartsRepository>() && !string.IsNullOrEmpty(Data.PartId) && msg.SpriteName.Equals(Data.PartId))
			{
				Refresh();
			}
		}

	}
}
