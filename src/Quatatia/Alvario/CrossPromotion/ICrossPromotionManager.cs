using GalsaNia.Core.Application;

namespace Quatatia.Alvario.CrossPromotion
{
    /// <summary>
    /// Shows the cross promotion button and opens the promotion when it is clicked.
    /// </summary>
    public interface ICrossPromotionManager : IInitializable
    {
    }
}
