
namespace GalsaNia.Quatatia.Modules.Items.Production
{     
    /// <summary>
    /// A production order for a recipe.
    /// </summary>
    public interface IProduction
    {
        /// <summary>
        /// Casted from filterFuture.
        /// </summary>
        IProductConversion ProductConversion { get; set; }

        /// <summary>
        /// Quantity to orderself.
        /// </summary>
        int Quantity { get; set; }
        
        /// <summary>
        /// Gets a value indicating whether this <see cref="Modules.Items.Production.IProduction"/> can produce.
        /// </summary>
        /// <value><c>true</c> if may produce; otherwise, <c>false</c>.</value>
        bool MayProduce{ get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IProduction"/> has all resources.
        /// </summary>
        /// <value><c>true</c> if has all resources; otherwise, <c>false</c>.</value>
        bool HasAllResources{ get; }

        /// <summary>
        /// When false, LockInfoText explains why.
        /// </summary>
        bool Unlocked { get; }
        string LockInfoText{ get; set; }
    }
}
