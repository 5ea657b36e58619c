using Services;
using UnityEngine;

/// <summary>
/// The game's side of the store's billing: the golden-shot product and its purchase. A paid
/// purchase adds the product's shots to the player's; a failed one tells the lucky shot.
/// </summary>
public class GolfInApps
{
    private const string GOLDEN_SHOT_PRODUCT_ID = "golden_shot_0";

    private static GolfInApps instance;

    public static GolfInApps Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GolfInApps();
            }
            return instance;
        }
    }

    private GolfInApps()
    {
        StoreBilling.RegisterProducts(new[] { GOLDEN_SHOT_PRODUCT_ID });
    }

    public string GetGoldenShotProductId()
    {
        return GOLDEN_SHOT_PRODUCT_ID;
    }

    public bool IsProductAvailable(string productId)
    {
        return StoreBilling.IsProductAvailable(productId);
    }

    public void PurchaseProduct(string productId)
    {
        StoreBilling.Purchase(productId, (paid, error) =>
        {
            if (paid)
            {
                PlayerData.Instance.UserProducts.UpdateLuckyShotOwned(ConfigurationManager.Instance.ProductsDataConfigs.GetProductData(productId).Amount);
            }
            else
            {
                Debug.LogWarning("Purchase of " + productId + " failed: " + error);
                LuckyShotManager.Instance.OnPurchaseFail();
            }
        });
    }
}
