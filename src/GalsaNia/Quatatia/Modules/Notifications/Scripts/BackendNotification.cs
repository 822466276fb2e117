/*
 * Popup for a backend record. ProcessData keeps the data and copies its Id onto the popup. Close
 * first reports that Id as fetched through the IBackendNotificationManager resolved in
 * registerServices, then closes as usual.
 */
namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
	public class BackendNotification<T> : AbstractNotification<T> where T : BackendNotificationData
	{
	  protected T _data;

	  protected IBackendNotificationManager _manager;

		public BackendNotification()
		{
		}

	  protected override void registerServices()
		{
			base.registerServices();
	    _manager = _serviceLocator.GetService<IBackendNotificationManager>();
		}

		protected override void ProcessData(T data)
		{
			_data = data;
			Id = _data.Id;
		}

	  public override void Close()
		{
			SetFetched();
			base.Close();
		}

	  protected virtual void SetFetched()
		{
			_manager.SetNotificationFetched(Id);
		}
	}
}
