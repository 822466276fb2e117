using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine;

// Base of the view models, windows and popups. Awake fetches the services (registerServices, then
// OnAwake); every activation runs Init, and LateInit at the end of that frame, when the children
// are awake too; every deactivation runs DeInit. A subscription added for cleanup while awaking
// lasts until the object is destroyed, one added later until the next deactivation.
public class ViewModelBehavior : MonoBehaviour, IViewModel
{
	protected IServiceLocator _serviceLocator;
	protected IMessageBus _bus;

	// Seconds between two OnTimerTick calls; may be changed while the timer runs.
	protected float _timerInterval;

	private readonly List<MessageSubscriptionToken> _subscriptionsForCleanup = new List<MessageSubscriptionToken>();
	private readonly List<MessageSubscriptionToken> _subscriptionsUntilDestroy = new List<MessageSubscriptionToken>();
	private bool _awaking;
	private Coroutine _timer;
	private Coroutine _lateInit;

	void Awake()
	{
		_serviceLocator = ServiceLocator.Instance;
		_bus = _serviceLocator != null ? _serviceLocator.GetService<IMessageBus>() : null;
		_awaking = true;
		try
		{
			registerServices();
			OnAwake();
		}
		finally
		{
			_awaking = false;
		}
	}

	void OnEnable()
	{
		Init();
		_lateInit = StartCoroutine(RunLateInit());
	}

	void OnDisable()
	{
		if (_lateInit != null)
		{
			StopCoroutine(_lateInit);
			_lateInit = null;
		}
		StopTimer();
		DeInit();
		DisposeAll(_subscriptionsForCleanup);
	}

	void OnDestroy()
	{
		DisposeAll(_subscriptionsUntilDestroy);
	}

	protected virtual void registerServices()
	{
	}

	public virtual void OnAwake()
	{
	}

	protected virtual void Init()
	{
	}

	protected virtual void LateInit()
	{
	}

	protected virtual void DeInit()
	{
	}

	protected virtual void OnTimerTick()
	{
	}

	protected void AddSubscribtionForCleanup(MessageSubscriptionToken token)
	{
		if (token != null)
		{
			(_awaking ? _subscriptionsUntilDestroy : _subscriptionsForCleanup).Add(token);
		}
	}

	// Calls OnTimerTick every interval seconds while the object is active, until StopTimer.
	protected void StartTimer(float interval)
	{
		StopTimer();
		_timerInterval = interval;
		if (isActiveAndEnabled)
		{
			_timer = StartCoroutine(RunTimer());
		}
	}

	protected void StopTimer()
	{
		if (_timer != null)
		{
			StopCoroutine(_timer);
			_timer = null;
		}
	}

	private IEnumerator RunLateInit()
	{
		yield return new WaitForEndOfFrame();
		_lateInit = null;
		LateInit();
	}

	private IEnumerator RunTimer()
	{
		while (true)
		{
			yield return new WaitForSeconds(_timerInterval);
			OnTimerTick();
		}
	}

	private static void DisposeAll(List<MessageSubscriptionToken> tokens)
	{
		foreach (var token in tokens)
		{
			token.Dispose();
		}
		tokens.Clear();
	}
}
