using GalsaNia.Quatatia.Modules.Items.Food;

namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// Food update sent when a worker is assigned to a working place that needs food; it carries
    /// the food that is left.
    /// </summary>
    public class AssignmentFoodUpdate : IFoodUpdate
    {
        public float CurrentFood { get; set; }
    }
}
