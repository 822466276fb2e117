/*
 * Declares the employee service, which also loads as a graph through IGraphLoader. It exposes the
 * body part, skill and name catalogues and the employee roster with their game entities. It also
 * handles gender and name choice, population counts and partner matching among singles.
 * AddEmployee and GetEmployee work with IEmployee, while RemoveEmployee, UnassignAll and the
 * mating calls take EmployeeDataProvider, so callers must hold the matching type.
 */
using System.Collections.Generic;

using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Helper;


namespace GalsaNia.Quatatia.Modules.Employees
{
    public interface IEmployeeManager : IGraphLoader
    {
        IEnumerable<BodyPartDefinition> GetBodyPartDefinitions();
        IEnumerable<VOSkillTemplate> GetSkillTemplates();
        VOSkillTemplate GetSkillTemplate(string id);
        IEnumerable<IEmployeeName> GetEmployeeNames();
        Gender DetermineGender();
        Gender DetermineGenderChildrenBase();
        /// <summary>
        /// The params array lets callers pass zero or more names after the gender; with none, an
        /// empty array is passed.
        /// </summary>
        IEmployeeName DetermineName(Gender gender,params IEmployeeName[] ignore);
        void AddEmployee(IEmployee employee);
        void RemoveEmployee(EmployeeDataProvider employee);
        IEnumerable<IEmployee> GetEmployees();
        IEmployee GetEmployee(string id);
        IEnumerable<EmployeeWorkTime> UnassignAll(IEnumerable<EmployeeDataProvider> employees);
        GameEntity GetEmployeeEntity(IEmployee employee);
        void CreateEmployeeIfPossible();
        int GetCurrentPopulation();
        void CheckStonieAnmount();
        
        // Mating
        IEnumerable<GameEntity> GetSingles( bool needingPartnerOnly = false );
        IEnumerable<GameEntity> GetPossiblePartners( EmployeeDataProvider employee, IEnumerable<GameEntity> singles );
        bool AreEmployeesRelated( EmployeeDataProvider employee, EmployeeDataProvider other );
        
        EpochTime FriendBuffActiveTime	{ get; set; }
    }
}
