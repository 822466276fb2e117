namespace GalsaNia.Quatatia.Modules.Employees 
{
    /// <summary>
    /// A selectable villager name; the id stays stable while Translation follows the current
    /// language.
    /// </summary>
    public interface IEmployeeName
    {
        /// <summary>
        /// Gets the internal identifier for this employee name.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the displayed name in the current language.
        /// </summary>
        string Translation { get; }

        /// <summary>
        /// Gets the gender attributed to this name.
        /// </summary>
        Gender Gender { get; }
    }
}
