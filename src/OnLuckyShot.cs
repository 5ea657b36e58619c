/*
 * Drives the lucky-shot minigame over TCP with three requests: shot taken, the result with the
 * chosen index, and an update request for the minigame state. The camera manager is notified
 * before the shot-taken and result sends. Prize replies are logged and handed to LuckyShotManager.
 * Update replies are logged, may set the scene light direction, go to LuckyShotManager and finally
 * notify the main UI.
 */
using UnityEngine;
using golf;

public class OnLuckyShot : BaseCallbackHandler
{
	public OnLuckyShot()
	{
        RegisterEvent(req.type_enum.MINIGAME_RESPONSE, Receive);
        RegisterEvent(req.type_enum.LUCKY_SHOT_UPDATE_RESPONSE, ReceiveUpdateResponse);
	}

    public static void SendShotTaken()
    {
        CameraPlanesManager.Instance.OnShotTakenLuckyShot();
        Debug.Log("OnLuckyShot SendShotTaken");
        req reqShotTaken = new req();
        reqShotTaken.type = req.type_enum.MINIGAME_REQUEST;
        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, reqShotTaken);
    }
    public static void SendResult(int index)
    {
        // The camera's game-ended state is set before the result is sent; the prize arrives later
        // through Receive.
        CameraPlanesManager.Instance.OnGameEnded();

        Debug.Log("OnLuckyShot SendResult - result: " + index);

        minigame_result request = new minigame_result();
        // The index is sent as-is, with no range check here.
        request.result = index;

        req newReq = new req();
        newReq.type = req.type_enum.MINIGAME_RESULT;
        newReq.minigame_result_data = request;
        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);


    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        minigame_response minigame_responseData = e.response.minigame_response_data;

        Debug.Log(
            "<color=green>OnLuckyShot :: Receive => result: " + minigame_responseData.result +
            ", product_id: " + minigame_responseData.prize.product_id +
            ", type: " + minigame_responseData.prize.type +
            ", amount: " + minigame_responseData.prize.delta_amount +
            ", t_bag_id: " + minigame_responseData.timed_bag_id +
            ", attempts_left: " + PlayerData.Instance.UserProducts.GetLuckyShotsOwned() +
            "</color>"
        );

        LuckyShotManager.Instance.OnReceivePrize(minigame_responseData);
    }

    public static void UpdateRequest()
    {
        Debug.Log("OnLuckyShot - UpdateRequest");
        req newReq = new req();
        newReq.type = req.type_enum.LUCKY_SHOT_UPDATE_REQUEST;

        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);
    }

    private void ReceiveUpdateResponse(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        lucky_shot lucky_shotData = e.response.lucky_shot_update_response_data;

        Debug.Log(
            "<color=green>OnLuckyShot RESPONSE :: Receive => holeId:" + lucky_shotData.holeId +
            ", set_of_prizes_id: " + lucky_shotData.prizeId +
            ", spawnPointId: " + lucky_shotData.spawnPointId +
            ", secs: " + lucky_shotData.secs_until_next_free_lucky_shot +
            ", attempts: " + PlayerData.Instance.UserProducts.GetLuckyShotsOwned() +
            "</color>"
        );

        Debug.Log("<color=red>Won Prizes => </color>" +
            lucky_shotData.already_won[0] + ", " + lucky_shotData.already_won[1] + ", " + lucky_shotData.already_won[2] + ", " + lucky_shotData.already_won[3]);

        if (lucky_shotData != null && lucky_shotData.light_direction != null)
        {
            // The server's light direction fields are converted to a float vector for the camera
            // planes manager.
            CameraPlanesManager.Instance.OnLightDirection(
                    new Vector3((float)lucky_shotData.light_direction.x,
                        (float)lucky_shotData.light_direction.y,
                        (float)lucky_shotData.light_direction.z));
        }
        
        // The manager is updated before the main UI is notified.
        LuckyShotManager.Instance.OnDataReceived(lucky_shotData);

        UIMain.OnLuckyShotUpdateResponse();
    }
}
