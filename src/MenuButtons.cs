/*
 * Public handlers that menu buttons call. Most open a window by publishing a Navigate message on
 * the message bus with the window type, Show action and RessourcesUsable mode. The handlers differ
 * only in the final flag, which is true for construction, settings and shop and false for friends
 * and employees. Research and the bank are opened through their managers instead. Each handler
 * fetches its services from the ServiceLocator when it is called.
 */
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.StoryTasks.Scripts;
using GalsaNia.Quatatia.Modules.Construction.Scripts;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Tutorial;

public class MenuButtons : MonoBehaviour
{
	protected IMessageBus _bus;

	void Awake()
	{
		_bus = ServiceLocator.Instance.GetService<IMessageBus>();
	}

	public void ShowConstructionWindow()
	{
		ServiceLocator.Instance.GetService<IMessageBus>().Publish( new Navigate( this, typeof( ConstructionWindow ), NavigateAction.Show, WindowMode.RessourcesUsable,null,  true ) );
	}
	public void ShowStoryTasks()
	{
		// The final flag here follows whether the tutorial is currently active.
		ServiceLocator.Instance.GetService<IMessageBus>().Publish( new Navigate( this, typeof( StoryTaskWindow ), NavigateAction.Show, WindowMode.RessourcesUsable,null, ServiceLocator.Instance.GetService<ITutorialManager>().InTutorial ) );
	}

	public void ShowResearch()
	{
		// Opening is delegated to the research manager rather than published as a Navigate
		// message.
		ServiceLocator.Instance.GetService<IResearchManager>().OpenResearchWindow();
	}

	public void ShowFriends()
	{
		ServiceLocator.Instance.GetService<IMessageBus>().Publish( new Navigate( this, typeof( FriendsWindow ), NavigateAction.Show, WindowMode.RessourcesUsable, null, false ) );
	}

	public void ShowEmployees()
	{
		ServiceLocator.Instance.GetService<IMessageBus>().Publish( new Navigate( this, typeof( EmployeeWindow ), NavigateAction.Show, WindowMode.RessourcesUsable,null, false ) );
	}

	public void ShowSettings()
	{
		ServiceLocator.Instance.GetService<IMessageBus>().Publish( new Navigate( this, typeof( SettingsWindow ), NavigateAction.Show, WindowMode.RessourcesUsable, null, true ) );
	}

	public void ShowShop()
	{
		ServiceLocator.Instance.GetService<IMessageBus>().Publish( new Navigate( this, typeof( ShopWindow ), NavigateAction.Show, WindowMode.RessourcesUsable, null, true ) );
	}

	public void ShowBank()
	{
		// The bank is opened through the payment manager instead of Navigate.
		ServiceLocator.Instance.GetService<Alvario.Stonies.Payment.PaymentManager>().ShowPaymentWindow();
	}
}
