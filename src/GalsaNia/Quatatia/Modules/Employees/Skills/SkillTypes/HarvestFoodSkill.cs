/*
 * Skill that raises a material supplier's DropBonus by GetBonus, but only when the supplier makes
 * at least one product in the Food category.
 */
using GalsaNia.Quatatia.Park.MaterialSupplier;
using System.Linq;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Employees.Skills.SkillTypes
{
    public class HarvestFoodSkill : BaseSkill<MaterialSupplierDataProvider>
    {
        #region Protected functions

        protected override void Activate(MaterialSupplierDataProvider workingPlace, IEmployee employee)
        {
            if (workingPlace.Template.Products.Any(e => e.ProductTemplate.Categories.Contains(ProductCategory.Food)))
            {
                workingPlace.WorkingPlaceData.DropBonus += GetBonus();
            }
        }

        protected override void Deactivate(MaterialSupplierDataProvider workingPlace, IEmployee employee)
        {
            if (workingPlace.Template.Products.Any(e => e.ProductTemplate.Categories.Contains(ProductCategory.Food)))
            {
                // Subtracts GetBonus as computed now, so it cancels the activation only if Level
                // and LevelBuff are unchanged since then.
                workingPlace.WorkingPlaceData.DropBonus -= GetBonus();
            }
        }
        #endregion
    }
}
