/*
 * Runs the game through a three-state machine (MENU, PLAY, PAUSED). Update polls the state each
 * frame to toggle UI panels and, while playing, to advance stages and push difficulty values based
 * on the stage into the player and the obstacle manager. StartPlaying tweens the menu away,
 * switches to PLAY and raises the static OnPlayState event, which UnpauseGame also raises. A game
 * over runs as a coroutine: the player is hidden, a pooled explosion plays, the best score is
 * saved and the world is reset. Other scripts reach this object through the static instance set in
 * Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class GameManager : MonoBehaviour
{
    public GameObject explosionPanel;

    public ObjectPool explosionPool;

    public Player player;
    public ObstacleManager obstacleManager;
    public RoadManager roadManager;
    public TerrainManager terrainManager;
    public Checkpoint checkpoint;

    public Text stageText;
    public int stage = 0;

    public bool isGameOvering = false;

    public GameState state = GameState.MENU;

    public Transform menuPanelTransform;
    public Transform menuPanelHidingTransform;
    public Transform highScoreTransform;
    public Text[] highScoreTexts;
    public Text[] stageTexts;
    public Transform hudTransform;
    public Transform pauseMenuTransform;

    public float menuPanelOffset;

    public AudioMixer mixer;

    public static GameManager instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Score the player must reach, with the checkpoint activated, to enter the next stage; it
    /// doubles on each advance, so the goals run 20, 40, 80, 160.
    /// </summary>
    public int nextGoal = 20;

    void Start()
    {
        Application.targetFrameRate = 60;

        explosionPanel.SetActive(false);
        hudTransform.gameObject.SetActive(false);

        foreach (var text in highScoreTexts)
            text.text = PlayerScore.Get().ToString();

        // Applies the saved slider values (0 to 1, default 0.5) to the mixer in decibels through
        // MenuManager.ToVolume; the default of 0.5 gives -24 dB.
        mixer.SetFloat("sfxVolume", MenuManager.ToVolume(PlayerPrefs.GetFloat("tiltwave_sfx_volume", 0.5f)));
        mixer.SetFloat("musicVolume", MenuManager.ToVolume(PlayerPrefs.GetFloat("tiltwave_music_volume", 0.5f)));
    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case GameState.MENU:
                pauseMenuTransform.gameObject.SetActive(false);
                hudTransform.gameObject.SetActive(false);
                menuPanelTransform.gameObject.SetActive(true);

                var rt = menuPanelTransform.GetComponent<RectTransform>();
                // menuPanelOffset runs from 0 to 1 during StartPlayingCoroutine, sliding the panel
                // from the origin toward the hiding position; at 0.5 the panel sits halfway.
                rt.localPosition = menuPanelHidingTransform.localPosition * menuPanelOffset;

                foreach (Transform t in highScoreTransform)
                {
                    var c = t.GetComponent<Text>();
                    // High-score texts fade as the panel slides, with alpha 1 - menuPanelOffset,
                    // so they are fully clear at offset 1.
                    c.color = new Color(1, 1, 1, 1 - menuPanelOffset);
                }

                foreach (var obj in hudTransform)
                {
                }
                break;

            case GameState.PLAY:
                pauseMenuTransform.gameObject.SetActive(false);
                menuPanelTransform.gameObject.SetActive(false);
                highScoreTransform.gameObject.SetActive(false);
                hudTransform.gameObject.SetActive(true);

                // Both conditions are needed. With nextGoal 20 at stage 0, reaching score 20 after
                // the checkpoint is touched moves the game to stage 1 and sets the goal to 40;
                // stageCount receives the goal just reached before it doubles.
                if (player.score >= nextGoal && checkpoint.activated)
                {
                    obstacleManager.stageCount = nextGoal;

                    nextGoal *= 2;
                    stage += 1;
                    obstacleManager.StageAdvance();
                    StartCoroutine("DisplayStageText");
                }

                // Difficulty is recomputed every frame from stage. At stage 2, velocity is 80,
                // steer acceleration 110, obstacle distance 60, required no-jumps 12 and
                // moving-obstacle speed 8.
                player.stageVelocity = 40 + stage * 20;
                player.stageSteerAcceleration = 100 + stage * 5;

                obstacleManager.distance = 40 + stage * 10;

                obstacleManager.stageRequiredNoJumps = 4 + stage * 4;
                obstacleManager.movingObstacleSpeed = 7 + stage * 0.5f;

                break;

            case GameState.PAUSED:
                pauseMenuTransform.gameObject.SetActive(true);
                hudTransform.gameObject.SetActive(false);
                break;
        }
    }

    public void PauseGame()
    {
        foreach (var text in highScoreTexts)
            text.text = PlayerScore.Get().ToString();

        foreach (var text in stageTexts)
            text.text = stage.ToString();

        state = GameState.PAUSED;
        // A timeScale of zero stops physics and scaled waits; UnpauseGame sets it back to 1, and
        // BackToMenu does the same before loading because timeScale persists across scene loads.
        Time.timeScale = 0f;
    }

    public void UnpauseGame()
    {
        state = GameState.PLAY;
        Time.timeScale = 1f;

        // The null check skips the call when nothing has subscribed to the static event.
        if (OnPlayState != null)
            OnPlayState();
    }

    public void BackToMenu()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene("Main");
    }

    public void StartPlaying()
    {
        StartCoroutine("StartPlayingCoroutine");
    }

    public IEnumerator StartPlayingCoroutine()
    {
        // Tweens menuPanelOffset to 1 over one second with a cubic ease-in. The MENU branch of
        // Update reads the offset each frame to slide the panel, and the state only becomes PLAY
        // once the tween has completed.
        yield return DOTween.To(() => menuPanelOffset, (x) => menuPanelOffset = x, 1.0f, 1.0f).SetEase(Ease.InCubic).WaitForCompletion();

        state = GameState.PLAY;
        obstacleManager.gameObject.SetActive(true);

        if (OnPlayState != null)
            OnPlayState();
    }

    public void ResetGame()
    {
        player.ResetPlayer();

        // After an advance nextGoal has already doubled, so half of it is the goal just reached:
        // at stage 1 with nextGoal 40, the score restarts at 20.
        if (stage > 0)
            player.score = nextGoal / 2;
        else
            player.score = 0;

        roadManager.ResetRoad();
        terrainManager.ResetTerrain();
        obstacleManager.ResetObstacles();
    }

    public void DoGameOver()
    {
        StartCoroutine("GameOverCoroutine");
    }

    /// <summary>
    /// The flash panel appears 0.1 s after the explosion starts and hides 0.5 s later. After one
    /// more second the explosion goes back to the pool, the score is stored and saved, and the
    /// world is reset before the player reappears. isGameOvering stays true for the whole span.
    /// </summary>
    private IEnumerator GameOverCoroutine()
    {
        isGameOvering = true;

        player.gameObject.SetActive(false);

        var explosion = explosionPool.Obtain().GetComponent<Explosion>();
        explosion.Begin(player.transform);

        yield return new WaitForSeconds(0.1f);

        explosionPanel.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        explosionPanel.SetActive(false);

        yield return new WaitForSeconds(1.0f);

        explosion.End();
        explosionPool.Destroy(explosion.gameObject);
        PlayerScore.Update(player.score);
        PlayerPrefs.Save();
        ResetGame();
        explosionPanel.SetActive(false);
        player.gameObject.SetActive(true);

        isGameOvering = false;
    }

    private IEnumerator DisplayStageText()
    {
        stageText.text = "STAGE " + stage.ToString();

        // Blinks the stage label four times, half a second on and half a second off, for about
        // four seconds in all, and then hides the checkpoint.
        for (var i = 0; i < 4; i++)
        {
            stageText.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            stageText.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
        }

        checkpoint.gameObject.SetActive(false);
    }

    public enum GameState
    {
        MENU,
        PLAY,
        PAUSED
    }

    public delegate void PlayStateAction();
    /// <summary>
    /// Being static, the event lets subscribers register without a GameManager reference;
    /// StartPlayingCoroutine and UnpauseGame invoke it.
    /// </summary>
    public static event PlayStateAction OnPlayState;
}
