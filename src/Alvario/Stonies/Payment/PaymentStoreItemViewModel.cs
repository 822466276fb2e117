/*
 * Displays one store package from PaymentItemViewData and starts its purchase. SetData fills the
 * row or hides it. OnClickBuy disables the buy button and subscribes to the module's purchase and
 * cancel events. Whichever of those fires first detaches both handlers and enables the button
 * again.
 */
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using Alvario.Modules.Core;
using Alvario.Modules.Payment;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Service;

namespace Alvario.Stonies.Payment
{
	public class PaymentStoreItemViewModel : ViewModelBehavior
	{
        [SerializeField] private Text _txtTitle;
        [SerializeField] private Text _txtButtonPrice;
        [SerializeField] private Text _txtCoins;
        [SerializeField] private Text _txtCoinsWithoutDiscount;
        [SerializeField] private Text _txtDiscount;
		[SerializeField] private RectTransform _panDiscount;
		[SerializeField] private RectTransform _panTimer;
        [SerializeField] private Text _txtTimer;
        [SerializeField] private Image _imgIcon;
        [SerializeField] private RectTransform _panBonusItem;
        [SerializeField] private BonusItemViewModel[] _bonusItemViewModels;
        [SerializeField] private Button _btnBuy;

        private PaymentItemViewData _data;
		private IPaymentModule _paymentModule;

		public void SetData(PaymentItemViewData data)
		{
			// The module is fetched here, so SetData must run before OnClickBuy, which uses it.
			_paymentModule = ModuleManager.GetModule<IPaymentModule>();

			// Null data hides the row and leaves the previous _data in place.
			if (data == null)
			{
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
                // A reused row starts with an enabled button.
                _btnBuy.interactable = true;

				_imgIcon.sprite = IconUtils.GetIcon (data.ImageName);
				_imgIcon.SetNativeSize();

				_txtTitle.text = data.LocalizedName;
				_txtButtonPrice.text = data.LocalizedPrice;

				if (data.RemainingTime.HasValue)
				{
					_panTimer.gameObject.SetActive(true);
					_txtTimer.text = DateUtils.timeString(data.RemainingTime.Value);
				}
				else
				{
                    _panTimer.gameObject.SetActive(false);
				}

				if (data.BonusItems == null || data.BonusItems.Count == 0)
				{
                    _panBonusItem.gameObject.SetActive(false);
                }
                else
                {
                    _panBonusItem.gameObject.SetActive(true);

                    var bonusItems = data.BonusItems.ToList();

                    // Exactly three bonus slots are filled: entries beyond three are not shown and
                    // unused slots get null, so the array must hold at least three view models.
                    for (int i = 0; i < 3; i++)
                    {
                        if(bonusItems.Count > i)
                            _bonusItemViewModels[i].Data = bonusItems[i];
                        else
                            _bonusItemViewModels[i].Data = null;
                    }
				}

				// Discount is the bonus percent, e.g. 20 shows "+20%" next to the coin count
				// before the bonus; 0 or less hides all three discount elements.
				if (data.Discount > 0)
				{
					_txtCoinsWithoutDiscount.gameObject.SetActive(true);
					_txtDiscount.gameObject.SetActive(true);
					_panDiscount.gameObject.SetActive(true);
                    _txtDiscount.text = "+" + data.Discount + "%";
                    _txtCoinsWithoutDiscount.text = data.CoinsWithoutDiscount + " " + Loca.Get("crystals");
				}
				else
				{
					_txtCoinsWithoutDiscount.gameObject.SetActive(false);
					_txtDiscount.gameObject.SetActive(false);
					_panDiscount.gameObject.SetActive(false);
				}

				_txtCoins.text = data.Coins + " " +Loca.Get("crystals");

				_data = data;
			}
		}

		public void OnClickBuy()
		{
            _btnBuy.interactable = false;
            
            // Handlers are added on every click; since both are removed on either outcome, a click
            // after completion does not stack them.
            _paymentModule.OnPurchase += OnEventPurchase;
            _paymentModule.OnUserCanceled += PaymentModuleOnOnUserCanceled;
            ServiceLocator.Instance.GetService<PaymentManager>().BuyPaymentItem(_data.Identifier);
        }

        private void PaymentModuleOnOnUserCanceled()
        {
            _paymentModule.OnPurchase -= OnEventPurchase;
            _paymentModule.OnUserCanceled -= PaymentModuleOnOnUserCanceled;
            _btnBuy.interactable = true;
        }

		/// <summary>
		/// Any purchase event re-enables the button, whichever product it refers to.
		/// </summary>
		private void OnEventPurchase(UnityEngine.Purchasing.Product product)
		{
            _paymentModule.OnPurchase -= OnEventPurchase;
            _paymentModule.OnUserCanceled -= PaymentModuleOnOnUserCanceled;
            _btnBuy.interactable = true;
	    }
	}
}
