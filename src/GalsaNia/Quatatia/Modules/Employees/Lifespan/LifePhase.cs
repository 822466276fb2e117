using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Employees.Lifespan
{
	/// <summary>
	/// Employee life phases 1 to 4. Each phase's start age comes from a config constant.
	/// </summary>
	public static class LifePhase
	{
		public const uint CHILD = 1;
		public const uint TEEN = CHILD + 1;
		public const uint ADULT = CHILD + 2;
		public const uint ELDER = CHILD + 3;
		
		private static readonly Dictionary<uint, string> _lifePhaseConsts = new Dictionary<uint, string>
		{
			{CHILD, "employee_life_phase_1_start"},
			{TEEN, "employee_life_phase_2_start"},
			{ADULT, "employee_life_phase_3_start"},
			{ELDER, "employee_life_phase_4_start"}
		};
		
		public static uint GetLastPhase()
		{
			return ELDER;
		}
		
		public static uint GetStartAge(uint lifePhase)
		{
			// Phase 0 or any phase above 4 throws.
			if (lifePhase > GetLastPhase() || lifePhase < CHILD)
			{
				throw new ArgumentOutOfRangeException("lifePhase", lifePhase, $"Last life phase is {GetLastPhase()}");
			}

			return (uint)Const.Get(_lifePhaseConsts[lifePhase]);
		}

		/// <summary>
		/// Returns the last phase whose start age has been reached; an age below the child start
		/// age gives 0. It assumes start ages rise from phase to phase.
		/// </summary>
		public static uint GetLifePhase(ulong age)
		{
			var entityLifePhase = (uint)0;    // the phase the entity is currently in (between 1 and GetLastPhase())

			for (uint currentPhase = CHILD; currentPhase <= GetLastPhase(); currentPhase++)
			{
				var startAge = GetStartAge(currentPhase);

				// test given age against the startAge of the currentPhase
				if (age >= startAge) 
				{
					// entity is (currently) in currentPhase (if not eventually in a later phase)
					entityLifePhase = currentPhase;
				}
			}

			return entityLifePhase;
		}
	}
}
