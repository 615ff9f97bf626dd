/*
 * Runs one round of a dice game as a state machine. A click on the main screen starts play, and
 * IntroCR plays a timed clown-and-bystander sequence. TimerCR then runs a 60-second clock while
 * each throw adds to or subtracts from a running sum. Every change to GameState goes through
 * ExitState and then EnterState, which swap UI panels, camera priorities and sounds and raise the
 * static events. RecordDice ends the round in EndScreen when the sum hits the goal exactly;
 * overshooting it or letting the clock run out calls the clown's ShootPlayer. The panic methods
 * share one camera noise component and tween its gains up and down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using DG.Tweening;
using TMPro;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Raised with the state being entered, after its panel and camera changes; OnGameStateExit is
    /// raised with the state being left.
    /// </summary>
    public static System.Action<GameState> OnGameStateEnter;
    public static System.Action<GameState> OnGameStateExit;
    private GameState m_gameState = GameState.None;
    public GameState GameState
    {
        get => m_gameState;
        set
        {
            // Assigning the current state is ignored, so enter and exit work never repeats for the
            // same state.
            if (m_gameState == value) return;

            GameState previousGameState = m_gameState;

            // Exit runs while m_gameState still holds the old value, and the new value is stored
            // before EnterState, so exit listeners see the old state and enter listeners see the
            // new one.
            ExitState(m_gameState, value);

            m_gameState = value;
            EnterState(m_gameState, previousGameState);
        }
    }

    /// <summary>
    /// Flipped only by TogglePause; entering EndScreen or LoseScreen calls TogglePause to clear it.
    /// </summary>
    [HideInInspector]
    public bool isPaused = false;

    [Header("Events")]
    [SerializeField] private ClownEvents m_clownEvents;
    [SerializeField] private CasualEvents m_casualEvents;
    [SerializeField] private PlayerEvents m_playerEvents;

    [Header("Cameras")]
    [SerializeField] private CinemachineBrain m_cinemachineBrain;

    [SerializeField] private CinemachineVirtualCamera m_cinemachineMenuCam;
    [SerializeField] private CinemachineVirtualCamera m_cinemachineFPSCam;

    [SerializeField] private Transform m_deathCamTransform;

    [Header("Frame")]
    private Vector3 m_frameBasePos;
    private Quaternion m_frameBaseRot;
    [SerializeField] private Transform m_frameTransform;
    [SerializeField] private Transform m_frameBaseTransform;

    [Header("Game")]
    [SerializeField] private TextMeshPro m_textMeshSum;
    [SerializeField] private TextMeshPro m_textMeshNumToGet;
    [SerializeField] private Dice m_dicePrefab;
    [SerializeField] private Transform m_diceBaseTransform;

    [Header("Clock")]
    [SerializeField] private TextMeshPro m_textMeshTimer;
    [SerializeField] private TextMeshPro m_textMeshPLAY;

    /// <summary>
    /// Goal between 11 and 28, because integer Random.Range excludes the max; it is chosen once in
    /// Start.
    /// </summary>
    private int m_numToGet;
    /// <summary>
    /// Sign of the pending throw, set by the key pressed in Update and read both when the die
    /// spawns and when its value is recorded.
    /// </summary>
    private bool m_isDicePositive = true;
    /// <summary>
    /// Running total with no lower bound, so subtracting throws can take it below zero.
    /// </summary>
    private int m_sum;

    /// <summary>
    /// Perlin noise on the FPS camera; its amplitude and frequency gains are the shake level that
    /// the panic methods tween.
    /// </summary>
    private CinemachineBasicMultiChannelPerlin m_noiseSettings;

    //Game Logic
    private bool m_canThrow;
    /// <summary>
    /// Kept so RecordDice can stop the countdown when the round is won or lost.
    /// </summary>
    private Coroutine m_timerCR;

    #region State Machine
    /// <summary>
    /// Closes the panel of the state being left, and None has no panel. The exit event fires for
    /// every state, including None on the first assignment in Start.
    /// </summary>
    private void ExitState(GameState _gameState, GameState _newState)
    {
        switch (_gameState)
        {
            case GameState.MainScreen:

                UIManager.ClosePanel(PanelType.Main, true);
                break;

            case GameState.InGame:

                UIManager.ClosePanel(PanelType.Game, true);
                break;

            case GameState.EndScreen:

                UIManager.ClosePanel(PanelType.End, true);
                break;

            case GameState.LoseScreen:

                UIManager.ClosePanel(PanelType.Lose, true);
                break;

            case GameState.None:

                break;
        }

        OnGameStateExit?.Invoke(_gameState);
    }

    private void EnterState(GameState _gameState, GameState _oldState)
    {
        switch (_gameState)
        {
            case GameState.MainScreen:

                m_cinemachineFPSCam.enabled = true;

                // The Cinemachine brain follows the enabled virtual camera with the higher
                // priority, so 11 against 10 picks the menu view here and the FPS view in InGame.
                m_cinemachineMenuCam.Priority = 11;
                m_cinemachineFPSCam.Priority = 10;

                UIManager.OpenPanel(PanelType.Main, true);

                AudioManager.Instance.PlayAmbientOneShotSFX(AmbientSFXType.Whispers, 1f, 0.5f);

                break;

            case GameState.InGame:

                m_cinemachineMenuCam.Priority = 10;
                m_cinemachineFPSCam.Priority = 11;

                UIManager.OpenPanel(PanelType.Game, true);

                StartCoroutine(IntroCR());

                break;

            case GameState.EndScreen:

                m_clownEvents.Disbelief();

                // Unpausing restores Time.timeScale to 1, so scaled-time tweens and sounds run
                // during the end screen.
                if (isPaused) TogglePause();

                AudioManager.Instance.PlayAmbientOneShotSFX(AmbientSFXType.Bell, 1f, 1f);
                
                UIManager.OpenPanel(PanelType.End, true);

                break;

            case GameState.LoseScreen:

                // Switching off the menu camera and disabling the FPS camera leaves no virtual
                // camera driving the brain's transform, so it can be tweened to the death camera
                // pose over one second.
                m_cinemachineMenuCam.gameObject.SetActive(false);

                m_cinemachineFPSCam.enabled = false;
                m_cinemachineBrain.transform.DOMove(m_deathCamTransform.position, 1f).SetEase(Ease.OutCubic);
                m_cinemachineBrain.transform.DORotateQuaternion(m_deathCamTransform.rotation, 1f).SetEase(Ease.OutCubic);

                // DOTween follows the time scale by default, so the death-camera tweens would
                // stall while the game is paused.
                if (isPaused) TogglePause();
                UIManager.OpenPanel(PanelType.Lose, true);

                break;

            case GameState.None:

                break;
        }

        OnGameStateEnter?.Invoke(_gameState);
    }
    #endregion

    public void TogglePause()
    {
        isPaused = !isPaused;

        // A timeScale of 0 freezes scaled time, which halts the WaitForSeconds steps in IntroCR
        // and the Time.deltaTime countdown in TimerCR.
        if (isPaused)
        {
            Time.timeScale = 0f;
            UIManager.OpenPanel(PanelType.Pause, true);
        }
        else
        {
            Time.timeScale = 1f;
            UIManager.ClosePanel(PanelType.Pause, true);
        }
    }

    private void Start()
    {
        Cursor.visible = false;

        m_numToGet = Random.Range(11, 29);
        m_textMeshNumToGet.text = "GOAL : GET " + m_numToGet.ToString() + "\n<size=70%>MORE = DEATH</size>";

        m_frameBasePos = m_frameTransform.position;
        m_frameBaseRot = m_frameTransform.rotation;
        // The frame starts at the m_frameBaseTransform pose and only returns to its scene pose
        // when SetupFrame runs.
        m_frameTransform.position = m_frameBaseTransform.position;
        m_frameTransform.rotation = m_frameBaseTransform.rotation;

        UpdateSumText();

        // Cached once; every shake tween reads and writes this component.
        m_noiseSettings = m_cinemachineFPSCam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

        // Setting the state through the setter runs ExitState(None) and then
        // EnterState(MainScreen).
        GameState = GameState.MainScreen;
    }

    public void SetupFrame()
    {
        m_frameTransform.DOMove(m_frameBasePos, 1f).SetEase(Ease.OutBounce);
        m_frameTransform.DORotateQuaternion(m_frameBaseRot, 1f).SetEase(Ease.OutBounce);
    }

    public void UpdateSumText()
    {
        m_textMeshSum.text = "<size=50%>SUM</size>\n" + m_sum.ToString();
    }

    private void Update()
    {
        //MAIN
        if (GameState == GameState.MainScreen)
        {
            // Holding the left button starts play. The next check reads the new state, so the
            // pause keys are tested in that same frame.
            if (Input.GetMouseButton(0)) GameState = GameState.InGame;
        }

        //INGAME
        if (GameState == GameState.InGame)
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.P)) TogglePause();
        }

        // m_canThrow stays false until TimerCR starts and is cleared on each throw, so only one
        // die is pending until RecordDice decides the outcome.
        if (GameState == GameState.InGame && m_canThrow)
        {
            // Q or A throws a subtracting die and E an adding one.
            if (Input.GetKeyDown(KeyCode.Q) || Input.GetKeyDown(KeyCode.A))
            {
                m_canThrow = false;
                m_isDicePositive = false;
                m_playerEvents.ThrowDice();
            }
            else if (Input.GetKeyDown(KeyCode.E))
            {
                m_canThrow = false;
                m_isDicePositive = true;
                m_playerEvents.ThrowDice();
            }
        }

        //Now to restart the game
        if (GameState == GameState.LoseScreen || GameState == GameState.EndScreen)
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                Restart();
            }
        }
    }

    private void Restart()
    {
        // Reloads the current scene, which resets every field and draws a new goal.
        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Runs the intro in scaled time: a 3-second clap, then the fart and the shot at the bystander,
    /// a laugh 0.5 seconds later, a threat 6 seconds after that and play 10 seconds later, about
    /// 19.5 seconds in all.
    /// </summary>
    private IEnumerator IntroCR()
    {
        AudioManager.Instance.StopAmbientSFX();

        m_clownEvents.StartClap();
        yield return new WaitForSeconds(3f);
        m_clownEvents.EndClap();

        AudioManager.Instance.PlayClownSFX(ClownSFXType.Fart, 1f);
        m_clownEvents.ShootCasual();

        yield return new WaitForSeconds(0.5f);
        m_casualEvents.Laugh();

        yield return new WaitForSeconds(6f);
        AudioManager.Instance.CalmHeartbeat();
        m_clownEvents.Threaten();

        yield return new WaitForSeconds(10f);
        AudioManager.Instance.CalmHeartbeat();
        m_clownEvents.Play();
    }

    public void ShootOnCasual()
    {
        AudioManager.Instance.PlayCasualSFX(CasualSFXType.Scream);
        m_casualEvents.Die();

        AudioManager.Instance.PlayAmbientOneShotSFX(AmbientSFXType.Piano, 1f, 1f);
        AudioManager.Instance.PlayPlayerSFX(PlayerSFXType.Breath, 1f);

        PanicNoise();

        AudioManager.Instance.EnhanceHeartbeat();
    }

    private void IncreasePanicShake()
    {
        // Each call steps the gains up over 0.5 seconds within caps. Amplitude rises by 0.75,
        // clamped to 1..4 (1 becomes 1.75, 3.5 becomes 4); frequency rises by 0.35, clamped to
        // 1..2.4.
        DOTween.To(() => m_noiseSettings.m_AmplitudeGain, x => m_noiseSettings.m_AmplitudeGain = x, Mathf.Clamp(m_noiseSettings.m_AmplitudeGain + 0.75f, 1, 4f), 0.5f);
        DOTween.To(() => m_noiseSettings.m_FrequencyGain, x => m_noiseSettings.m_FrequencyGain = x, Mathf.Clamp(m_noiseSettings.m_FrequencyGain + 0.35f, 1, 2.4f), 0.5f);
    }

    private void PanicNoise()
    {
        // Spikes to amplitude 5 and frequency 3 over 2 seconds, then each eases to 1 over 0.5
        // seconds. This lands on the baseline, not on the level the shake had before.
        DOTween.To(()=> m_noiseSettings.m_AmplitudeGain, x=> m_noiseSettings.m_AmplitudeGain= x, 5f, 2f).OnComplete(()=> 
        {
            DOTween.To(() => m_noiseSettings.m_AmplitudeGain, x => m_noiseSettings.m_AmplitudeGain = x, 1f, 0.5f);
        });

        DOTween.To(() => m_noiseSettings.m_FrequencyGain, x => m_noiseSettings.m_FrequencyGain = x, 3f, 2f).OnComplete(() =>
        {
            DOTween.To(() => m_noiseSettings.m_FrequencyGain, x => m_noiseSettings.m_FrequencyGain = x, 1f, 0.5f);
        });
    }

    public void ThreatOnPlayer()
    {
        AudioManager.Instance.EnhanceHeartbeat();
        AudioManager.Instance.PlayPlayerSFX(PlayerSFXType.Fear, 1f);

        AudioManager.Instance.PlayAmbientOneShotSFX(AmbientSFXType.Suspens, 1f, 1f);

        PanicNoise();
    }

    public void PreShootPlayer()
    {
        AudioManager.Instance.PlayAmbientOneShotSFX(AmbientSFXType.Stress, 1f, 1f);
        AudioManager.Instance.PlayPlayerSFX(PlayerSFXType.Fear2, 1f);

        AudioManager.Instance.EnhanceHeartbeat();

        // Unlike PanicNoise, nothing eases back here, so the shake holds at 5 and 3.
        DOTween.To(() => m_noiseSettings.m_AmplitudeGain, x => m_noiseSettings.m_AmplitudeGain = x, 5f, 0.5f);
        DOTween.To(() => m_noiseSettings.m_FrequencyGain, x => m_noiseSettings.m_FrequencyGain = x, 3f, 0.5f);
    }

    public void ShootOnPlayer()
    {
        AudioManager.Instance.StopHeartbeat();

        GameState = GameState.LoseScreen;
    }

    public void CanPlay()
    {
        // Swaps the timer text for the PLAY label; TimerCR swaps them back when it starts.
        m_textMeshTimer.gameObject.SetActive(false);
        m_textMeshPLAY.gameObject.SetActive(true);
        m_textMeshPLAY.text = "PLAY";

        AudioManager.Instance.PlayAmbientOneShotSFX(AmbientSFXType.Play, 1f, 1f);
    }

    public void StartTimer()
    {
        m_timerCR = StartCoroutine(TimerCR());
    }

    public IEnumerator TimerCR()
    {
        // Throwing becomes possible only once the countdown begins.
        m_canThrow = true;

        //Start Game Text
        m_textMeshPLAY.gameObject.SetActive(false);
        m_textMeshTimer.gameObject.SetActive(true);

        AudioManager.Instance.StartClock();

        float time = 60f;
        float timeBeforeStress = 10f;

        while(time > 0f)
        {
            time -= Time.deltaTime;

            // Shows whole seconds padded to two digits: 59.7 becomes 00:59 and 7.4 becomes 00:07.
            // A last value just below zero truncates to 0 and shows 00:00.
            m_textMeshTimer.text = "00:" + (((int)time).ToString().Length == 2 ? ((int)time).ToString() : "0" + ((int)time).ToString());

            timeBeforeStress -= Time.deltaTime;

            // Fires roughly every 10 seconds. Each time shake and heartbeat rise one step, and the
            // overshoot below zero is dropped on reset, so later steps drift slightly.
            if(timeBeforeStress < 0f)
            {
                timeBeforeStress = 10f;

                IncreasePanicShake();

                AudioManager.Instance.IncreaseHeartbeat();
            }

            yield return null;
        }

        // Reached only when the clock runs out, because RecordDice stops this coroutine when the
        // round is won or lost.
        AudioManager.Instance.StopClock();
        AudioManager.Instance.PlayAmbientOneShotSFX(AmbientSFXType.Anvil, 1f, 1f);

        m_clownEvents.ShootPlayer();
    }

    #region DICE
    public void DiceThrown()
    {
        // The die is parented to m_diceBaseTransform and gets the sign chosen at throw time.
        Dice _dice = Instantiate(m_dicePrefab, m_diceBaseTransform);
        _dice.Init(m_isDicePositive);
        _dice.ThrowDice();
    }

    public void RecordDice(int numDice)
    {
        // With a goal of 15 and a sum of 12, +3 gives 15 and wins, +5 gives 17 and loses, and −4
        // gives 8 and lets the player throw again.
        m_sum += m_isDicePositive ? numDice : -numDice;

        UpdateSumText();

        AudioManager.Instance.PlaySumSFX();
        
        //End Game
        if(m_sum ==  m_numToGet)
        {
            // Stopping the countdown keeps its timeout branch from also calling ShootPlayer.
            StopCoroutine(m_timerCR);

            AudioManager.Instance.CalmHeartbeat();
            AudioManager.Instance.StopClock();

            // The shake returns to gain 1 over 0.5 seconds before the end screen opens.
            DOTween.To(() => m_noiseSettings.m_AmplitudeGain, x => m_noiseSettings.m_AmplitudeGain = x, 1f, 0.5f);
            DOTween.To(() => m_noiseSettings.m_FrequencyGain, x => m_noiseSettings.m_FrequencyGain = x, 1f, 0.5f);

            GameState = GameState.EndScreen;
        }
        //Die
        else if (m_sum > m_numToGet) 
        {
            // The sum text turns red over 0.3 seconds.
            m_textMeshSum.DOColor(new Color(1, 0.08962262f, 0.1903451f), 0.3f);

            StopCoroutine(m_timerCR);
            
            AudioManager.Instance.StopClock();
            
            AudioManager.Instance.PlayAmbientOneShotSFX(AmbientSFXType.Metal, 1f, 1f);
            
            m_clownEvents.ShootPlayer();
        }
        else
        {
            m_canThrow = true;
        }
    }
    #endregion
}
