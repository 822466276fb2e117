/*
 * Keeps the buy options and payment rewards that the server sends, prices time-based completions
 * in premium currency, and acts as the balance provider for payment requests. InitializeSelf
 * subscribes to simulation ticks and requests the prototypes. The service counts as initialized
 * only when that response arrives. Balance checks, payments and insufficient-balance popups are
 * sent on to the validator registered for the price's type. Payments reported by simulation ticks
 * are recorded for the session, and a fetch command is run for each of them.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Payment.Commands;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.WebServices.Batches;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Payment
{
    public class PaymentManager : InitializableService, IPaymentManager, IBalanceProvider
    {
        /// <summary>
        /// Keyed by the buy option id as a string. It is null until the prototypes response
        /// arrives, so before that every lookup reports an unknown option.
        /// </summary>
        private Dictionary<string, VOBuyOption> _buyOptions;
        private PaymentService _paymentService;
        /// <summary>
        /// Holds one validator per price type. A price type with no validator makes the dispatching
        /// methods throw KeyNotFoundException.
        /// </summary>
        private Dictionary<PriceType, IPriceValidator> _validators;
        private List<VOPaymentReward> _paymentRewards;
        /// <summary>
        /// Grows with each payment from simulation ticks and is cleared on de-initialization.
        /// </summary>
        private List<VOUserPayment> _paymentsInSession;
        
        public override int PriorityNum
        {
            get { return 7; }
        }

        public List<VOUserPayment> PaymentsInSession
        {
            get { return _paymentsInSession; }
        }
        
        public PaymentManager(PaymentService paymentService, IMessageBus bus) : base(bus)
        {
            _paymentService = paymentService;
            _validators = new Dictionary<PriceType, IPriceValidator>();
            _paymentsInSession = new List<VOUserPayment>();
        }

        protected override void InitializeSelf()
        {
            // Registered for cleanup so the subscription is dropped together with the service.
            AddSubscribtionForCleanup(_bus.Subscribe<ParkBackendSimulationMessage>(OnSimTick));
            _paymentService.GetPaymentPrototypes(null, getPaymentPrototypes_OnComplete);
        }

        protected override void DeInitializeSelf()
        {
            _validators.Clear();
            _paymentsInSession.Clear();
        }

        /// <summary>
        /// Linear search by id string. It needs the prototypes response to have arrived, because
        /// _paymentRewards is only assigned there.
        /// </summary>
        public VOPaymentReward GetPaymentReward(MongoId id)
        {
            foreach (var reward in _paymentRewards)
            {
                if (reward.Id == (string)id)
                {
                    return reward;
                }
            }
            return null;
        }

        public IPrice GetBuyOption(string identifier)
        {
            if (_buyOptions == null || !_buyOptions.ContainsKey(identifier))
            {
                throw new Exception("Unknown BuyOption " + identifier);
            }
            return _buyOptions[identifier].Price;
        }

        public bool HasBuyOption(string identifier)
        {
            return _buyOptions != null && _buyOptions.ContainsKey(identifier);
        }

        public IPrice GetCompletionPrice(Alvario.IAccelerateable template, int elapsedTime, int duration, int amount = 1)
        {
            // The remaining fraction of the duration scales the price. For example, duration 100,
            // elapsed 25, price 10 and amount 2 give 0.75 * 20 = 15 premium. Elapsed time past the
            // duration clamps to 0, and duration is the divisor, so it needs to be non-zero.
            var ratio = (float)Mathf.Max(duration - elapsedTime, 0) / (float)duration;
            return new VOPrice((uint)Mathf.Ceil(ratio * template.CompletionPrice * amount), Currency.Premium);
        }
        
        /// <summary>
        /// Same calculation as the overload above, but takes a raw completion price instead of a
        /// template.
        /// </summary>
        public IPrice GetCompletionPrice(float completionPrice, int elapsedTime, int duration, int amount = 1)
        {
            var ratio = (float)Mathf.Max(duration - elapsedTime, 0) / (float)duration;
            return new VOPrice((uint)Mathf.Ceil(ratio * completionPrice * amount), Currency.Premium);
        }

        public void ExecuteRequest(IPaymentRequest request)
        {
            // Balance is set first so that the request's validation and payment come back to this
            // manager's validators.
            request.Balance = this;
            request.Execute();
        }

        private void OnSimTick(ParkBackendSimulationMessage msg)
        {
            // Each payment is recorded and its fetch command queued. The lazy batch then runs once
            // for the whole tick, and only when there were payments.
            if (msg.Simulation.Payments.Count > 0)
            {
                foreach (VOUserPayment payment in msg.Simulation.Payments)
                {
                    _paymentsInSession.Add(payment);
                    FetchPaymentCommand command = new FetchPaymentCommand(payment, this);
                    command.Execute();
                }
                Core.Service.ServiceLocator.Instance.GetService<IBatchManager>().LazyBatch.Execute();
            }
            
        }

        private void getPaymentPrototypes_OnComplete(GetPaymentPrototypesResponse response)
        {
            // The dictionary is kept across responses. An id that appears again overwrites the
            // earlier entry.
            if (_buyOptions == null)
            {
                _buyOptions = new Dictionary<string, VOBuyOption>();
            }

            foreach (VOBuyOption buyOption in response.BuyOptions)
            {
                _buyOptions[(string)buyOption.Id] = buyOption;
            }

            _paymentRewards = response.PaymentRewards;

            IsInitializedSelf = true;
        }
        
        #region implemented abstract members of BalanceProvider

        /// <summary>
        /// Only one validator is allowed per price type. A second registration throws.
        /// </summary>
        public void RegisterValidator(IPriceValidator validator, PriceType type)
        {
            if (_validators.ContainsKey(type))
            {
                throw new Exception("Tried to register second price validator for price type: " + type);
            }
            _validators.Add(type, validator);
        }

        /// <summary>
        /// Removes by type alone. The validator argument is not compared, so whatever is registered
        /// for the type is removed.
        /// </summary>
        public void DeregisterValidator(IPriceValidator validator, PriceType type)
        {
            _validators.Remove(type);
        }
        
        public PaymentFailure HasSufficientBalance(IBasePrice price, uint amount)
        {
            return _validators[price.Type].HasSufficientBalance(price, amount);
        }
        
        public object Pay(IBasePrice price, uint amount)
        {
            return _validators[price.Type].Pay(price, amount);
        }

        public Modules.Notifications.Messages.ShowPopupMessage ShowInsufficientAlert(IBasePrice price, uint amount, PaymentFailure failure)
        {
            return _validators[price.Type].ShowInsufficientAlert(price, amount, failure);
        }

        #endregion
    }
}
