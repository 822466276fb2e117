namespace GalsaNia.Quatatia.Modules.Windows
{
	// A window the navigator opens and closes; closing goes through a Navigate message as well, so
	// the navigator and everyone listening learn of it.
	public class BaseWindow : ViewModelBehavior
	{
		public virtual void OnCloseClicked()
		{
			OnClosed();
		}

		protected void OnClosed()
		{
			if (_bus != null)
			{
				_bus.Publish(new Navigate(this, GetType(), NavigateAction.Close));
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}
}
