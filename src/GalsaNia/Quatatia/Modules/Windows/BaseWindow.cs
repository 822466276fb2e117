using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Settings;

namespace GalsaNia.Quatatia.Modules.Windows
{
	/// <summary>
	/// Window base that stores a typed action. The BaseWindowAction overload casts to
	/// WindowActionType, so passing another action subclass throws InvalidCastException.
	/// </summary>
	public class BaseWindow<WindowActionType> : BaseWindow, IWindowActionProvider, IWindowActionProvider<BaseWindowAction> where WindowActionType : BaseWindowAction
	{
		protected WindowActionType _windowAction;

		public void SetWindowAction(WindowActionType action)
		{
			this._windowAction = action;
		}

		/// <summary>
		/// Satisfies the non-generic provider interface by narrowing the argument to this window's
		/// own action type.
		/// </summary>
		public void SetWindowAction(BaseWindowAction action)
		{
			this._windowAction = (WindowActionType) action;
		}
	}
}
