namespace GalsaNia.Quatatia.Modules.Employees.Lifespan
{
	/// <summary>
	/// Named life phases, numbered as in LifePhase: 1 is a child, 3 the second adult phase and
	/// 4 the last, senior phase.
	/// </summary>
	public enum LifePhaseId : uint
	{
		CHILD = LifePhase.CHILD,
		ADULT2 = LifePhase.ADULT,
		SENIOR = LifePhase.ELDER
	}
}
