/*
 * A MonoBehaviour singleton that, once configuration data is parsed, logs each promo system entry
 * as downloaded or loaded and says whether it holds data.
 */
using System.Collections.Generic;
using UnityEngine;

public class GolfPromotions : MonoBehaviour
{
    public static GolfPromotions Instance;

    void Awake()
    {
        // Instance points at the last object to run Awake; it stays null until one has.
        Instance = this;
    }

    public void OnConfigDataParsed(bool justDownloaded)
    {
        foreach (KeyValuePair<string, ConfigurationManager.PromoSystemData> promo in ConfigurationManager.Instance.GetMcPromoSystemData())
        {
            Debug.Log("GolfPromotions: " + promo.Key + (justDownloaded ? " downloaded" : " loaded")
                + (string.IsNullOrEmpty(promo.Value.LatestDataString) ? ", no data" : ", data ready"));
        }
    }
}
