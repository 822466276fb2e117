/*
 * Separates working places whose result type is None from those yielding Food.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public enum WorkingPlaceResultType { None, Food }
}
