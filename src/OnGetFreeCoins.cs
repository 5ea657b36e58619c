/*
 * Requests collection of a free bonus over TCP and applies the server's answer about the next
 * bonus. Send does not wait for a reply: for coins it shows the prize popup right away with the
 * locally known amount. For both kinds it sets the stored receive time to -1. Receive stores the
 * next bonus by its type, together with the current native realtime, which replaces the -1 marker.
 * Coins then refresh the UI, while chests are passed to the boxes manager.
 */
using golf;
using UnityEngine;

public class OnGetFreeCoins : BaseCallbackHandler
{
    public OnGetFreeCoins()
    {
        RegisterEvent(req.type_enum.COLLECT_FREE_BONUS_RESPONSE, Receive);
    }

    public static void Send(collect_free_bonus_request.game_type_enum collectType)
    {
        collect_free_bonus_request request = new collect_free_bonus_request();
        request.type = collectType;

        req newReq = new req();
        newReq.type = req.type_enum.COLLECT_FREE_BONUS_REQUEST;
        newReq.collect_free_bonus_request_data = request;

        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq); 

        if(collectType == collect_free_bonus_request.game_type_enum.COINS)
        {
            // The popup uses localized texts and the bonus amount known before the request.
            UIGenericPrizePopup.Setup(
               LocalizationManager.Instance.GetLocaleString("freecoins_reward_title"),
               LocalizationManager.Instance.GetLocaleString("freecoins_reward_descr"),
               FreeCoinsDataHandler.Instance.FreeCoinsBonusAmount(),
               false,
               0,
               true);

            UIManager.Instance.Show<UIGenericPrizePopup>();

            // Minus one marks the coins bonus data as stale until a reply sets a real time.
            FreeCoinsDataHandler.Instance.FreeCoinsBonusDataReceiveTime = -1f;
        }
        else if (collectType == collect_free_bonus_request.game_type_enum.CHEST)
        {
            FreeCoinsDataHandler.Instance.FreeChestBonusDataReceiveTime = -1f;
        }
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        // free chest and free coins
        collect_free_bonus_result collect_free_bonus_response_data = e.response.collect_free_bonus_response_data;
        FreeCoinsDataHandler dataHandler = FreeCoinsDataHandler.Instance;
        
        // A next bonus of any other type is ignored.
        if (collect_free_bonus_response_data.next_bonus.type == free_bonus.game_type_enum.COINS) 
        {
            dataHandler.FreeCoinsBonusData = collect_free_bonus_response_data.next_bonus;
            dataHandler.FreeCoinsBonusDataReceiveTime = PluginsUtils.GetNativeRealtimeSinceStartup();
            // BroadcastMessage calls UpdateInterface on UI components that define it;
            // DontRequireReceiver prevents an error for components that lack it.
            UIManager.Instance.BroadcastMessage("UpdateInterface", SendMessageOptions.DontRequireReceiver);
        }
        else if(collect_free_bonus_response_data.next_bonus.type == free_bonus.game_type_enum.CHEST)
        {
            dataHandler.FreeChestBonusData = collect_free_bonus_response_data.next_bonus;
            dataHandler.FreeChestBonusDataReceiveTime = PluginsUtils.GetNativeRealtimeSinceStartup();
            Manager<BoxesManager>.Instance.OnFreeChestResponse(collect_free_bonus_response_data);

        }
    }
}
