/*
 * Enumerates three worker kinds: Start, External and Born.
 */
namespace GalsaNia.Quatatia.Modules.Employees
{
    public enum WorkerType { Start, External, Born }    
}
