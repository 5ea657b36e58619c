/*
 * Maps each product row's string id to its amount and looks products up by id, returning null for
 * unknown ids.
 */
using System.Collections.Generic;

public class ProductsDataHandler
{
    public class ProductData
    {
        public int Amount;
    }

    private readonly Dictionary<string, ProductData> products = new Dictionary<string, ProductData>();

    public ProductsDataHandler()
    {
        foreach (ConfigurationRow row in ConfigurationParser.GetList("products"))
        {
            // A missing or non-integer amount becomes 0, and a repeated id keeps its last row.
            products[row.GetString("id")] = new ProductData { Amount = row.GetInt("amount") };
        }
    }

    public ProductData GetProductData(string productId)
    {
        ProductData data;
        products.TryGetValue(productId, out data);
        return data;
    }
}
