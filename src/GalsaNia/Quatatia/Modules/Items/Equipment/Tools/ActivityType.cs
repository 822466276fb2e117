/*
 * Wraps a string as a type tag whose equality, hashing and ==/!= operators all compare TypeString
 * by ordinal string equality, while an implicit conversion lets plain strings stand in for
 * instances.
 */
namespace GalsaNia.Quatatia.Modules.Items.Equipment.Tools
{
	/// <summary>
	/// 活動類別
	/// </summary>
	[System.Serializable]
	public class ActivityType
	{
		/// <summary>
		/// 無
		/// </summary>
		public static ActivityType NONE = new ActivityType("none");

		#region 通用方法區
		public ActivityType(string value)
		{
			this.TypeString = value;
		}

		public string TypeString { get; private set; }

		/// <summary>
		/// equals (==)
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is ActivityType)
			{
				ActivityType a = (ActivityType)obj;
				// An instance whose TypeString is null equals nothing, not even itself.
				if (a.TypeString != null && a.TypeString.Equals(this.TypeString))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 取得哈希碼 (GetHashCode)
		/// </summary>
		public override int GetHashCode()
		{
			return this.TypeString.GetHashCode();
		}

		/// <summary>
		/// Each conversion allocates a new instance, so compare with Equals or == rather than by
		/// reference; new ActivityType("none") equals NONE.
		/// </summary>
		public static implicit operator ActivityType(string s)
		{
			return new ActivityType(s);
		}

		public static bool operator ==(ActivityType a, ActivityType b)
		{
			// Any null operand, including both, yields false, so != returns true for two nulls.
			if ((object)a == null || (object)b == null) return false;

			// Return true if the fields match:
			return a.Equals(b);
		}

		public static bool operator ==(ActivityType a, string b)
		{
			if ((object)a == null || (object)b == null) return false;

			// Return true if the fields match:
			return a.Equals(new ActivityType(b));
		}

		public static bool operator !=(ActivityType a, ActivityType b)
		{
			return !(a == b);
		}

		public static bool operator !=(ActivityType a, string b)
		{
			return !(a == b);
		}
		#endregion
	}
}
