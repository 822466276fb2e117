/*
 * Shows the player's premium currency count in a UI label and animates it from the old value to
 * the new one. Awake subscribes to product-change messages and fetches the product manager. Each
 * message re-reads the count and, if it changed, starts an iTween value tween. iTween calls
 * OnUpdateTween by name on each update, and that method writes the formatted number into Label.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Items.Products;

public class BalanceWidget : MonoBehaviour
{
    private IProductManager _productManager;
    /// <summary>
    /// Starts at -1, so the first message that reports a real count tweens up from -1.
    /// </summary>
    private int _premiumCount = -1;
	public UnityEngine.UI.Text Label;

    public static Vector3 PREMIUM_DROP_LOCATION = new Vector3(-11f, 4.6f, 0f);

    private void Awake()
    {
        var serviceLocator = ServiceLocator.Instance;
        
        serviceLocator.GetService<IMessageBus>().Subscribe<ProductsChangedMessage>(OnProductsChanged);
        _productManager = serviceLocator.GetService<IProductManager>();
    }

    private void OnProductsChanged(ProductsChangedMessage msg)
    {
        int n = _productManager.GetProductCount("product_currency_premium");
        if (n != _premiumCount)
        {
            // The tween starts from the value shown so far. The stored count is set to the new
            // target at once, so a later message compares against it.
            iTween.ValueTo(
                gameObject,
                iTween.Hash(
                    "from", _premiumCount,
                    "to", n,
                    "onupdate", "OnUpdateTween",
                    "easetype", iTween.EaseType.easeInOutSine));
            _premiumCount = n;
        }
    }

    private void OnUpdateTween(int currentValue)
    {
        Label.text = StringUtils.FormatNumber(currentValue);
    }
}
