/*
 * Base for payment commands. It holds a selected price and amount, checks the balance, pays, sends
 * the paid value with the command data and handles the server reply. On validation, a null price
 * fails and otherwise the balance provider checks funds, unless several price options were given.
 * A passed check reports ExecutionValidated. ExecuteCommand pays through the provider and keeps
 * the returned value as price_payed for the transfer data. ActionDone parses the reply into a
 * PaymentResponse. Success publishes a PaymentSuccessMessage; failure shows an error or
 * insufficient-balance popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Payment.Messages;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Commands;
using static GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Core.Utils;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Payment.Requests
{ 
    public abstract class BasePaymentRequest<TRequest> : AbstractCommand, IPaymentRequest
            where TRequest : IPaymentRequest
    {

        protected IBasePrice _selectedPrice;
        protected uint _amount;
        private object _pricePayed;
        protected IEnumerable<IBasePrice> _priceOptions;
        /// <summary>
        /// True when more than one price option was given. In that case the client balance check is
        /// skipped and validation succeeds directly.
        /// </summary>
        protected bool _skipValidateStep;

        /// <summary>
        /// Must be set before validation or payment. PaymentManager.ExecuteRequest does this, and
        /// ValidatePriceOnClient throws if it is null.
        /// </summary>
        public IBalanceProvider Balance { get; set; }
        public PaymentResponse Response { get; private set; }
		
        public BasePaymentRequest(IBasePrice price, uint amount = 1)
        {
            SelectPrice(price);
            _amount = amount;
        }
        public BasePaymentRequest(IEnumerable<IBasePrice> prices, uint amount = 1)
        {
            _priceOptions = prices;
            _amount = amount;
            // The prices must not be empty: First() throws on an empty sequence. The first option
            // is selected by default.
            _skipValidateStep = _priceOptions.Count() > 1;
            SelectPrice(_priceOptions.First());
        }

        protected override void ValidateExecution()
        {
            ValidatePrice();
        }
        
        protected void SelectPrice(IBasePrice price)
        {
            _selectedPrice = price;
        }

        protected void ValidatePrice()
        {
            if (_selectedPrice == null)
            {
                Logger.Log("[Payment:r]ValidatePrice(): price was null!");
                // NoPriceSelected has no case of its own in OnFail, so it shows the generic error
                // popup. Returning here means the command is never validated.
                OnFail(PaymentFailure.NoPriceSelected);
                return;
            }

            if (!_skipValidateStep)
            {
                ValidatePriceOnClient(null);
            } 
            else
            {
                OnValidatePriceSuccess();
            }
        }

        protected bool ValidatePriceOnClient(IPrice price = null)
        {
            if (Balance == null)
            {
                // The failure popup is published before the exception is thrown.
                OnFail(PaymentFailure.Invalid);
                throw new Exception("Payment Error: BalanceProvider not set!");
            }
            var result = Balance.HasSufficientBalance(_selectedPrice, _amount);
            // The provider returns PaymentFailure.None when the balance covers the price times the
            // amount. Any other value is shown through OnFail.
            if (result != PaymentFailure.None)
            {
                OnFail(result);
                return false;
            }
            OnValidatePriceSuccess();
            return true;
        }

        /// <summary>
        /// Subclasses can override this to defer or replace the call to ExecutionValidated.
        /// </summary>
        protected virtual void OnValidatePriceSuccess()
        {
            ExecutionValidated();
        }

        protected override void ExecuteCommand()
        {
            // Keeps what the provider returns so that AddTransferData can send it as price_payed.
            _pricePayed = Balance.Pay(_selectedPrice, _amount);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("price_payed", _pricePayed);
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);
			PaymentResponse actionResult = new PaymentResponse();
            // The reply data is written out as compact JSON and populated into a fresh
            // PaymentResponse.
            Converter.PopulateObject(actionResult, result.data.ToString(Newtonsoft.Json.Formatting.None), false);
            OnPerformPurchaseResult(actionResult);
        }

        protected void OnPerformPurchaseResult(PaymentResponse response)
        {
            // Response and its back-link are set before branching, so handlers and the success
            // message can read them.
            Response = response;
            response.Request = this;
            
            // OnPurchasePerformed runs on both paths. On success it runs before the success
            // message is published, and on failure it runs after the error popup.
            if (response.Result == PaymentResultIdent.Success)
            {
                OnPerformPurchaseSuccess(response);
                _messageBus.Publish(new PaymentSuccessMessage(this, this));
            }
            else
            {
                OnFail(response.ErrorReason, response.Exception);
                OnPurchasePerformed();
            }
        }

        protected void OnPerformPurchaseSuccess(PaymentResponse response)
        {
            Logger.Log("[Payment:r]Payment successful!");
            OnPurchasePerformed();
        }

        protected virtual void OnPurchasePerformed()
        {
        }

        protected void OnFail(PaymentFailure paymentFailure)
        {
            OnFail(paymentFailure, null);
        }

        /// <summary>
        /// Starts with the generic failure text and error title. Connection failures and unlisted
        /// reasons use the detail when it is non-empty, so an empty detail keeps the generic text.
        /// Level failures use the level text. Balance failures ask the provider for its own popup
        /// and fall back to the error popup if it returns null.
        /// </summary>
        protected void OnFail(PaymentFailure paymentFailure, string detail)
        {
            var description = Loca.Get("purchase_fail_unknown");

            var title = Loca.Get("general_error");

            ShowPopupMessage msg = null; 

            switch (paymentFailure)
            {
                case PaymentFailure.Connection:
                    Logger.Log("[Payment:r]Connection failure occured: " + detail);
                    if (detail != null && detail.Length > 0)
                    {
                        description = detail;
                    }
                    break;
                case PaymentFailure.Balance:
                case PaymentFailure.BalancePremium:
                    Logger.Log("[Payment:r]Insufficient balance!");
                    // Needs Balance to be set; the popup comes from the validator for the selected
                    // price's type.
                    msg = Balance.ShowInsufficientAlert(_selectedPrice, _amount, paymentFailure);
                    break;
                case PaymentFailure.Level:
                    Logger.Log("[Payment:r]Level requirements not met!");
                    description = Loca.Get("purchase_fail_level");
                    break;
                default:
                    Logger.Log("[Payment:r]Error occured: " + paymentFailure + "! Detail: " + detail);
                    if (detail != null && detail.Length > 0)
                    {
                        description = detail;
                    }
                    break;
            }
            if (msg != null)
            {
                _messageBus.Publish(msg);
            }
            else
            {
                _messageBus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, description, title));
            }
        }

        public void ShowConfirmationPopup(string title, string content, NotificationButton.NotificationDelegate OnConfirmed, string icon = null, NotificationDelegate OnClose = null, bool showNegativButton = false)
        {
            // The popup lists a single PriceAmount that combines the selected price and the
            // amount.
            var config = NotificationConfigBuilder.CreatePopupNotificationConfig(title, content, OnConfirmed, new IBasePrice[]{new PriceAmount(_selectedPrice, _amount)}, icon, OnClose, true, showNegativButton);
            _messageBus.Publish(new ShowPopupMessage(this, config));
        }
    }
}
