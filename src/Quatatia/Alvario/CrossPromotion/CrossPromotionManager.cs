/*
 * Wires the scene's cross-promotion module to a button once user data arrives. The module is found
 * in the scene when the service is constructed. On login it is registered with ModuleManager and
 * given game data, and a coroutine waits for the game constants before either showing the button
 * and hooking its click to open the module, or hiding it. Nothing happens if the scene has no
 * module, and deinitialization unregisters the module and clears the button's listeners.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;
using UnityEngine.UI;
using Alvario.Modules.Core;
using Alvario.Modules.CrossPromotion2;


namespace Quatatia.Alvario.CrossPromotion
{
    public class CrossPromotionManager : InitializableService, ICrossPromotionManager
	{
		#region Members

		CrossPromotion2Module _module;
        private IGameConstants _gameConstants;

        #endregion

		
		
		#region Constructors and Destructors

		public CrossPromotionManager(IMessageBus messageBus) : base (messageBus)
		{
            // Looked up once here; a module added to the scene later is not picked up.
            _module = Object.FindObjectOfType<CrossPromotion2Module>();
            _bus.Subscribe<UserDataReceivedMessage>(OnUserLogin);
        }

        #endregion
		
		
		
		#region Properties

	    public override int PriorityNum
	    {
	        get { return 3; }
	    }

	    public override InitPriority Priority
	    {
	        get { return InitPriority.Late; }
	    }

        #endregion



        #region Methods

        protected override void InitializeSelf()
        {
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            IsInitializedSelf = false;
            if (_module != null)
            {
                ModuleManager.UnregisterModule<CrossPromotion2Module>();
                Button btn = _module.GetComponent<Button>();
                if (btn != null)
                {
                    btn.onClick.RemoveAllListeners();
                }
            }
        }

        private void OnUserLogin(UserDataReceivedMessage msg)
        {
            if (_module != null)
            {
                ModuleManager.RegisterModule<ICrossPromotion2Module>(_module);
                _module.SetGameData(msg.UserData.PaymentId.ToString(), 92, 0);
                _gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();

                Bootstrap.Instance.StartCoroutine(ActivateCrossPromoButtonCoroutine());
            }
        }

        private System.Collections.IEnumerator ActivateCrossPromoButtonCoroutine()
        {
            // Waiting avoids reading crosspromo_enabled before the constants table is loaded.
            while (!_gameConstants.IsInitialized)
            {
                yield return new WaitForEndOfFrame();
            }

            var btn = _module.GetComponent<Button>();
            if (btn != null)
            {
                // HasNumber is checked first because GetNumber throws for a missing key; a missing
                // or non-positive value hides the button.
                if (!_gameConstants.HasNumber("crosspromo_enabled") || _gameConstants.GetNumber("crosspromo_enabled") <= 0)
                {
                    btn.gameObject.SetActive(false);
                }
                else
                {
                    btn.gameObject.SetActive(true);
                    btn.onClick.AddListener(OnCrossPromoButtonClicked);
                }
            }
        }

        public void OnCrossPromoButtonClicked()
        {
            _module.Open();
        }

        #endregion

    }
}
