/*
 * Measures task progress as the number of employees who have at least one equipped item whose
 * product template id matches the given one. The start count is always zero.
 */
using System.Linq;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Tasks;

using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Tasks
{
    public class EquipProgress : ITaskProgress
    {
        IEmployeeManager _employees;
        string _productId;

        public EquipProgress (string productId)
        {
            // The employee manager is looked up once, when the object is created.
            _employees = ServiceLocator.Instance.GetService<IEmployeeManager> ();
            _productId = productId;
        }

        public float CalcProgress ()
        {
            int equipedEquipment = 0;
            foreach (IEmployee e in _employees.GetEmployees ())
            {
                // Any keeps each employee to one count: an employee with two matching items adds
                // 1, not 2.
                if (e.GetEquipment ().Any (_ => _.Template.ProductTemplate.Id == _productId))
                    equipedEquipment++;
            }

            return equipedEquipment;
        }

        public float CalcStartCount ()
        {
            return 0f;
        }
    }
}
