/*
 * Drives the in-game info panel of a construction site, showing needed resources and food, the
 * remaining time, and Start, Buy and Finish buttons chosen from the site's state. Init resolves
 * the services and the entity's data provider, subscribes to material additions and forces a first
 * refresh, so it must run before the other members. Refresh recomputes whether every resource is
 * delivered and whether the user owns enough of each; OnTick keeps the time label current. Start,
 * finish and cancel actions go to the construction manager, to the payment manager behind a
 * confirmation popup, and to the data provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Construction.Messages;
using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Quatatia.Modules.Construction.Payment;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.User;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Construction.Scripts {
	public class ConstructionIngameInfo : ResourceIngameInfo {

		private ConstructionDataProvider _construction;
		private IConstructionManager _constructionManager;
		private IUser _user;

		/// <summary>
		/// Empty until Init has found a data provider.
		/// </summary>
		public string Id { get { return _construction != null ? _construction.Template.Id.Value : string.Empty; } }

		public override void Init() {
			base.Init();
			 IServiceLocator serviceLocator = ServiceLocator.Instance;
			_productManager = serviceLocator.GetService<IProductManager>();
			_paymentManager = serviceLocator.GetService<IPaymentManager>();
			_constructionManager = serviceLocator.GetService<IConstructionManager>();
			_user = serviceLocator.GetService<IUserManager>().User;
			_construction = Entity.GetModule<ConstructionDataProvider>();

			AddSubscribtionForCleanup(_messageBus.Subscribe<MaterialAddedMessage>(OnMaterialAdded));
			Refresh(true);
		}

		public void StartConstruction() {
			// Start is ignored once a completion time exists.
			if(_construction.Data.CompletionTime != null) {
				return;
			}
			_constructionManager.StartConstruction(_construction, true);
			Refresh();
		}

		public void FinishConstruction() {
			// Finishing is offered only while time is still left, or before starting when every
			// resource count equals its needed amount.
			if ((_construction.Data.CompletionTime != null && _construction.Data.CompletionTime.GetRemainingSeconds() > 0) || (_construction.Data.CompletionTime == null && _construction.Data.Resources.All(c => c.count == c.needed))) {
				// Time already elapsed, never negative, e.g. ConstructionTime 3600 with 1000 s
				// left gives 2600; before starting it is 0.
				var skippedTime = _construction.Data.CompletionTime == null ? 0 : Math.Max(_construction.Template.ConstructionTime - (int)_construction.Data.CompletionTime.GetRemainingSeconds(), 0);
				IPrice completionPrice = _paymentManager.GetCompletionPrice(_construction.Template, skippedTime, _construction.Template.ConstructionTime, 1);
				var paymentRequest = new FinishConstructionRequest(completionPrice, _construction);

				// Only a confirmed popup hides the panel and executes the payment.
				paymentRequest.ShowConfirmationPopup(Loca.Get("popup_accelerate_title"), Loca.Get("finish_construction_popup_content"), delegate(INotification n) {
					_messageBus.Publish<HideIngameInfoMessage>(new HideIngameInfoMessage(this, typeof(ConstructionIngameInfo), Entity, true));
					_paymentManager.ExecuteRequest(paymentRequest);
				}, "berateradon", null, false);
			}
		}

		public void CancelConstruction() {
			_construction.CancelOrAbortConstruction(true);
		}

		protected override void OnTick() {
			base.OnTick();
			RefreshTimeLabel();
		}

		private void OnMaterialAdded(MaterialAddedMessage msg) {
			// Reacts only to additions for this panel's site, compared by reference.
			if (msg.Data == _construction) {
				Refresh();
			}
		}

		protected override void Refresh(bool forceRefresh = false) {
			// _forceShow is set only when resources are still outstanding but the user owns at
			// least the needed amount of every product, the same case that shows Start.
			_forceShow = false;
			var bool_all = _construction.Data.Resources.All(c => c.count == c.needed);
			var bool_vars = true;
			// bool_vars turns false when any owned product count is below its needed amount; an
			// empty resource list leaves both flags true.
			if(_construction.Data.Resources.Any(e => _productManager.GetProductCount(e.product_id) < e.needed)) {
				bool_vars = false;
			}
			

			if (!bool_all && bool_vars) {
				_forceShow = true;
			}

			// A hidden panel is rebuilt only when forced or when Start has become available.
			if (_forceShow || gameObject.activeSelf || forceRefresh) {
				var editData = new List<ProductUserCount>();
				var hasResources = true;
				// Product rows are listed only while some resource is outstanding, each with its
				// needed and owned counts.
				if(!_construction.Data.Resources.All(c => c.count == c.needed)) {
					foreach(var resource in _construction.Data.Resources) {
						var product = _productManager.GetTemplate(resource.product_id);
						var curUserCount = _productManager.GetProductCount(resource.product_id);
						if (product.Price == 0 && curUserCount < resource.needed) {
							hasResources = false;
						}

						editData.Add(new ProductUserCount {
							Product = product,
							Count = resource.needed,
							UserCount = curUserCount
						});
					}
				}

				SetDataWithFood(editData, _construction.Template.NeededFood);
				RefreshTimeLabel();

				// Start shows while delivery is pending and affordable, Buy while pending and
				// short, and Finish under the same rule as FinishConstruction.
				ProductParent.gameObject.SetActive(!bool_all);

				if(TimeArea != null) {
					// The time area hides once a running timer reaches zero.
					TimeArea.gameObject.SetActive(_construction.Data.CompletionTime == null || _construction.Data.CompletionTime.GetRemainingSeconds() > 0);
				}
				if(StartButton != null) {
					StartButton.gameObject.SetActive(!bool_all && bool_vars);
				}
				if(BuyButton != null) {
					BuyButton.gameObject.SetActive(!bool_all && !bool_vars);
				}
				if(FinishButton != null) {
					if((_construction.Data.CompletionTime != null && _construction.Data.CompletionTime.GetRemainingSeconds() > 0) || (_construction.Data.CompletionTime == null && bool_all)) {
						FinishButton.gameObject.SetActive(true);
					} else {
						FinishButton.gameObject.SetActive(false);
					}
				}
				if(Icon != null) {
					Icon.gameObject.SetActive(true);
					Icon.sprite = VOConstructionPlan.GetIcon(_construction.Template.id, true);
				}
				_messageBus.Publish(new RefreshTutorialProviderMessage(this, "initRefresh"));
			}
		}

		private void RefreshTimeLabel() {
			if(TimeLabel != null) {
				TimeLabel.text = _construction.Data.CompletionTime != null ? DateUtils.timeSpanString(_construction.Data.CompletionTime.GetRemainingSeconds(), false) : string.Empty;
			}
			// Once the timer has run out, the forced display is dropped.
			if(_construction.Data.CompletionTime != null && _construction.Data.CompletionTime.GetRemainingSeconds() <= 0) {
				_forceShow = false;
			}
		}

	}
}
