/*
 * Handles the server's game-starting message. It resets per-match client state, records the local
 * player's match id as the client id, and registers every opponent with its equipped items. Then
 * it loads the environment and its hole sequence. Opponent customization is read one player at a
 * time and only marked ready after the loop, so the customization manager sees the full set.
 * Loading finishes asynchronously: the handler subscribes to the stage's all-holes-loaded event,
 * and a successful load tells the server the field is ready. The last environment and hole
 * sequence stay in public static fields.
 */
using System.Collections.Generic;
using UnityEngine;
using golf;

public class OnGameStarting : BaseCallbackHandler
{
    public static int LastLoadedEnv = 0;
    /// <summary>
    /// Holds the same list instance as the message's holes_sequence, not a copy, and is replaced on
    /// every game start.
    /// </summary>
    public static List<int> LastLoadedEnvHoles = new List<int>();
	
    // Callback
    public OnGameStarting()
    {
        RegisterEvent(req.type_enum.GAME_STARTING, new NetworkEventHandler.EventHandler(Receive));
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        GameManager.Instance.IsStartedPlaying = true;

        game_starting gameStarting = e.response.game_starting_data;
        int tierId = gameStarting.game_metadata.tier_id;
        // A non-empty room id marks a friend match; a null or empty one means a regular match.
        GameManager.Instance.IsFriendMatch = !string.IsNullOrEmpty(gameStarting.game_metadata.room_pid);
        if (gameStarting.light_direction != null) {
            CameraPlanesManager.Instance.OnLightDirection(
                    new Vector3((float)gameStarting.light_direction.x,
                        (float)gameStarting.light_direction.y,
                        (float)gameStarting.light_direction.z));
        }
        // Players and buffered move packets from any previous match are cleared before the new
        // players are added, so stale opponents or packets are not applied.
        GameManager.Instance.ClearPlayers();
        OnMove.ResetPacketCounter();
        // The local player id and ClientID get the same match id; OnMove compares packet senders
        // against ClientID to skip the local player's own packets.
        GameManager.Instance.ThePlayer.ID = gameStarting.player_match_id;
        GolfNetworkManager.Instance.ClientID = gameStarting.player_match_id;
        GolfNetworkManager.Instance.UpdateMAXRTT(gameStarting);
        GolfAnalytics.Instance.OnGameStartingReceived(gameStarting.match_id);
        Manager<CustomizationDataHolder>.Get().ClearOpponentsData();

        foreach(golf_player player in gameStarting.players)
        {
            if (player.id == GolfNetworkManager.Instance.ClientID)
            {
                GameManager.Instance.ThePlayer.InitializeThePlayer(player.id, CoreUserDetails.BuildDisplayName(GameManager.Instance.ThePlayer.PlayerDisplayName));
                // Start positions arrive one-based and are stored zero-based, for example
                // start_position 1 becomes slot 0.
                GameManager.Instance.ThePlayer.SetStartPosition(player.start_position-1);
            }
            else
            {
                GameManager.Instance.AddPlayer(player.id, player.start_position-1, CoreUserDetails.BuildDisplayName(player.display_name), player.user_id);

                // An opponent with fewer than three ball items has its ball list replaced by a
                // fixed default set, and three clubs are appended, before its data is read.
                if (player.equipped_items.ball_items.Count < 3)
                {
                    player.equipped_items.ball_items.Clear();
                    player.equipped_items.ball_items.Add(0);
                    player.equipped_items.ball_items.Add(1000);
                    player.equipped_items.ball_items.Add(1500);

                    player.equipped_items.clubs.Add(500);
                    player.equipped_items.clubs.Add(600);
                    player.equipped_items.clubs.Add(700);
                }

                Manager<CustomizationDataHolder>.Get().ReadOpponentDataFromServer((int)player.id, player.equipped_items);
            }
        }

        Manager<GolfOpponentsCustomizationManager>.Instance.OpponentDataArrived();
        Manager<CustomizationDataHolder>.Get().SetOpponentDataReady();

        GameManager.Instance.InitializeSuddenDeath(gameStarting.sudden_death_time);
        GameManager.Instance.InitializeRankManager();

        LastLoadedEnv = gameStarting.environment;
        LastLoadedEnvHoles = gameStarting.holes_sequence;
        StageManager.Instance.Load(gameStarting.environment, gameStarting.holes_sequence.ToArray());
        UIMatchmaking mm = UIManager.Instance.Get<UIMatchmaking>();
        mm.OnPlayersReceived(gameStarting.players);
        // The handler is subscribed after Load is called and removes itself on its first callback,
        // so a later match does not fire it twice.
        StageManager.Instance.AllHolesLoaded += OnAllholesLoaded;
    }

    public void OnAllholesLoaded(bool success)
    {
        StageManager.Instance.AllHolesLoaded -= OnAllholesLoaded;
        // On a failed load nothing is sent to the server.
        if (success)
        {
            OnFieldReady.Send();
        }
    }
}
