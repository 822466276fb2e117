/*
 * Names of the icons used by notifications, and a mapping from a currency to one of them.
 */
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Notifications
{
	public static class NotificationIcons
	{
		public const string DEFAULT = "icon_finish";

		public const string SUCCESS = "icon_finish";

		public const string ERROR = "error";

		public const string DIAMOND = "icon_currency_premium";

		public const string MONEY = "icon_currency_premium";

		public const string FRIENDS = "friends_icon";
		public const string FRIEND_INVITE = "icon_hands";

		public const string FRIEND_REMOVE = "freundschaftkündigen";

		/// <summary>
		/// Every branch, including unknown currencies, yields the same name, since DIAMOND and
		/// MONEY hold the same string.
		/// </summary>
		public static string GetIconForCurrency(Currency currency)
		{
			switch (currency)
			{
				case Currency.Default:
					return DIAMOND;
				case Currency.Premium:
					return MONEY;
				default:
					return MONEY;
			}
		}
	}
}
