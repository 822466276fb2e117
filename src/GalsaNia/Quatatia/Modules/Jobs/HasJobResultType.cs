/*
 * Represents job-check outcomes as fixed singleton objects, each given a sequential integer at
 * construction. Equality and hashing compare only that integer.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Jobs
{
	[Serializable]
	public class HasJobResultType
	{
		/// <summary>
		/// Shared counter: each constructor call takes its current value and then increments it, so
		/// the static constructor yields None 0, Accept 1, through EmployeeDead 6.
		/// </summary>
		private static int		_nextType = 0;

		/// <summary>
		/// The order of these calls fixes each outcome's number, so reordering them renumbers
		/// existing entries.
		/// </summary>
		static HasJobResultType()
		{
			None							= Add();
			Accept							= Add();
			MissingTool						= Add();
			TooManyWorkers					= Add();
			WorkersFoodNeeded				= Add();
			WrongLifePhase					= Add();
			EmployeeDead					= Add();
		}

		protected HasJobResultType()
		{
			InternalType=_nextType;
			_nextType++;
		}

		public static HasJobResultType None { get; private set; }
		public static HasJobResultType Accept { get; private set; }
		public static HasJobResultType MissingTool { get; private set; }
		public static HasJobResultType TooManyWorkers { get; private set; }
		public static HasJobResultType WorkersFoodNeeded { get; private set; }
		public static HasJobResultType WrongLifePhase { get; private set; }
		public static HasJobResultType EmployeeDead { get; private set; }

		public int InternalType { get; private set; }

		protected static HasJobResultType Add()
		{
			HasJobResultType action=new HasJobResultType();

			return action;
		}

		public override bool Equals(object obj)
		{
			if(obj is HasJobResultType)
			{
				HasJobResultType other=(HasJobResultType)obj;

				if(other.InternalType.Equals(InternalType))
				{
					return true;
				}
			}

			return false;
		}

		public override int GetHashCode()
		{
			return InternalType.GetHashCode();
		}

		public static bool operator == (HasJobResultType A, HasJobResultType B)
		{
			// If either operand is null, this returns false before Equals is reached.
			if((object)A==null || (object)B==null)
			{
				return false;
			}

			return A.Equals(B);
		}

		public static bool operator != (HasJobResultType A, HasJobResultType B)
		{
			return !(A==B);
		}
	}
}
