using GalsaNia.Quatatia.Park.MaterialSupplier;
using System.Linq;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Employees.Skills.SkillTypes
{
    /// <summary>
    /// Raises the yield of material suppliers that drop no food; food suppliers are left to
    /// HarvestFoodSkill.
    /// </summary>
    public class HarvestMaterialSkill : BaseSkill<MaterialSupplierDataProvider>
    {
        #region Protected functions

        protected override void Activate(MaterialSupplierDataProvider workingPlace, IEmployee employee)
        {
            // The same test is used on removal so that adding and removing stay balanced.
            if (!workingPlace.Template.Products.Any(e => e.ProductTemplate.Categories.Contains(ProductCategory.Food)))
            {
                workingPlace.WorkingPlaceData.DropBonus += GetBonus();
            }
        }

        protected override void Deactivate(MaterialSupplierDataProvider workingPlace, IEmployee employee)
        {
            if (!workingPlace.Template.Products.Any(e => e.ProductTemplate.Categories.Contains(ProductCategory.Food)))
            {
                workingPlace.WorkingPlaceData.DropBonus -= GetBonus();
            }
        }
        #endregion
    }
}
