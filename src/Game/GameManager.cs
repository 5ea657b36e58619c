using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameState;

/// <summary>
/// Runs the match: the local player's ball and the opponents by match id, the game state, the
/// countdown and match time, sudden death, ranking and the move from hole to hole.
/// </summary>
public class GameManager : MonoBehaviour
{
    public enum GameplayTypes
    {
        standard,
        rush,
        luckyshot
    }

    public static GameManager Instance;

    public GolfPlayer ThePlayer;
    public GolfPlayer OpponentPrefab;
    public Elements3D Elements3DRef;

    public RankManager rankManager;

    public GameStateTypes CurrentGameState { get; private set; }
    public GameplayTypes SelectedGameplayType { get; set; }
    public bool IsFriendMatch { get; set; }
    public bool IsStartedPlaying { get; set; }
    public bool UserInfoArrived { get; set; }

    private readonly List<GolfPlayer> players = new List<GolfPlayer>();
    private bool sessionStateArrived;
    private float matchStartTime;
    private int suddenDeathTime;
    private float suddenDeathEndTime;
    private bool suddenDeathRunning;

    public bool SessionStateArrived
    {
        get { return sessionStateArrived; }
        set
        {
            sessionStateArrived = value;
            if (value && CurrentGameState == GameStateTypes.Login)
            {
                CurrentGameState = GameStateTypes.Menu;
                UIManager.Instance.Show<UIMain>();
            }
        }
    }

    public bool IsInCountDown
    {
        get { return IsStartedPlaying && Time.time < matchStartTime; }
    }

    public bool SuddenDeathTimerEnded
    {
        get { return suddenDeathRunning && Time.time >= suddenDeathEndTime; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        StageManager.Instance.AllHolesLoaded += OnAllHolesLoaded;
    }

    private void Update()
    {
        foreach (GolfPlayer player in players)
        {
            OnMove.EvaluatePacket(player.ID, Time.time);
        }
    }

    public List<GolfPlayer> GetPlayers()
    {
        return players;
    }

    public GolfPlayer GetPlayerById(uint id)
    {
        if (ThePlayer.ID == id)
        {
            return ThePlayer;
        }
        return players.Find(p => p.ID == id);
    }

    public void AddPlayer(uint id, int startPosition, string displayName, string userId)
    {
        GolfPlayer player = Instantiate(OpponentPrefab);
        player.InitializeOpponentData(id, displayName, true, userId);
        player.SetStartPosition(startPosition);
        players.Add(player);
    }

    public void ClearPlayers()
    {
        foreach (GolfPlayer player in players)
        {
            Destroy(player.gameObject);
        }
        players.Clear();
    }

    /// <summary>
    /// Match time in milliseconds since the countdown ended.
    /// </summary>
    public float GetMatchTime()
    {
        return (Time.time - matchStartTime) * 1000f;
    }

    public void InitializeSuddenDeath(int time)
    {
        suddenDeathTime = time;
        ResetSuddenDeathTimer();
    }

    public void StartSuddenDeathTimer()
    {
        suddenDeathEndTime = Time.time + suddenDeathTime;
        suddenDeathRunning = true;
    }

    public void ResetSuddenDeathTimer()
    {
        suddenDeathRunning = false;
    }

    public void InitializeRankManager()
    {
        rankManager = new RankManager();
    }

    public void PlayerScored()
    {
        rankManager.UpdateUsersRank();
    }

    public void StartGameGoldenShot()
    {
        CurrentGameState = GameStateTypes.PlayingLuckyShot;
        Elements3DRef.OnPlayingEnter();
    }

    public void MovePlayersToStartPositionInCurrentHole()
    {
        ThePlayer.MoveToSpawnPoint();
        foreach (GolfPlayer player in players)
        {
            player.MoveToSpawnPoint();
        }
    }

    /// <summary>
    /// Runs on the next frame, once the caller has moved the hole counters on. In rush the
    /// opponents move on by themselves; past the last hole the match ends.
    /// </summary>
    public void GoToNextHole()
    {
        StartCoroutine(NextHoleRoutine());
    }

    private IEnumerator NextHoleRoutine()
    {
        yield return null;

        if (ThePlayer.CurrentHole == null)
        {
            QuitGame(true, true);
            yield break;
        }

        StageManager.Instance.AssignCurrentHole();
        if (SelectedGameplayType == GameplayTypes.rush)
        {
            ThePlayer.MoveToSpawnPoint();
        }
        else
        {
            MovePlayersToStartPositionInCurrentHole();
        }
    }

    public void LeaveMatch()
    {
        ClearPlayers();
        IsStartedPlaying = false;
        IsFriendMatch = false;
        SelectedGameplayType = GameplayTypes.standard;
        rankManager = null;
        ResetSuddenDeathTimer();
        CurrentGameState = GameStateTypes.Menu;
    }

    /// <summary>
    /// Ends the match or the lucky shot: an ended game or a quit for the local ball, then back to
    /// the menu state, and to the main screen when asked.
    /// </summary>
    public void QuitGame(bool showMainScreen, bool gameEnded)
    {
        if (gameEnded)
        {
            ThePlayer.OnGameEnded();
        }
        else
        {
            ThePlayer.OnQuit();
        }
        LeaveMatch();
        Elements3DRef.OnMenuEnter();

        if (showMainScreen)
        {
            UIManager.Instance.HideAll<UIPage>();
            UIManager.Instance.Show<UIMain>();
        }
    }

    private void OnAllHolesLoaded(bool success)
    {
        if (!success || !IsStartedPlaying)
        {
            return;
        }

        CurrentGameState = SelectedGameplayType == GameplayTypes.rush ? GameStateTypes.PlayingRush : GameStateTypes.PlayingStandard;
        matchStartTime = Time.time + GameConstants.Instance.GameConstantsSO.CountdownTime;
        Elements3DRef.OnPlayingEnter();
        // The lucky shot may have left the input off and its golden club's stats on the ball.
        Manager<InputsManager>.Instance.SetInputEnabled(true);
        Manager<ClubsManager>.Instance.UtilizeClub(TerrainType.Grass);
        MovePlayersToStartPositionInCurrentHole();
    }
}
