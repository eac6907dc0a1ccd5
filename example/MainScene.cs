using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Builds the Main scene in code, as shared/main-scene.md lays it out, and registers itself with
/// the engine stand-in as the scene "Main", so that SceneManager.LoadScene("Main") builds it again.
/// Materials are blank placeholders.
/// </summary>
public class MainScene
{
    /// <summary>The scene built last.</summary>
    public static MainScene Current;

    public GameManager gameManager;
    public MenuManager menu;
    public Player player;
    public Camera camera;
    public ObstacleManager obstacleManager;
    public RoadManager roadManager;
    public TerrainManager terrainManager;
    public Checkpoint checkpoint;
    public Trail trail;
    public Sun sun;
    public InfiniteStarfield starfield;
    public AudioMixer mixer;

    public GameObject playButton;
    public GameObject settingsButton;
    public GameObject pauseButton;
    public GameObject resumeButton;
    public GameObject menuButton;
    public SteerArrow leftArrow;
    public SteerArrow rightArrow;
    public TiltButton tiltButton;
    public Text scoreText;
    public Text bestText;

    /// <summary>Registers the builder, loads the scene and runs the frame in which it starts.</summary>
    public static MainScene Load()
    {
        Engine.RegisterScene("Main", () => Current = new MainScene());
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
        Engine.Frame();
        Engine.Frame();
        return Current;
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    static Material Blank()
    {
        return new Material(Shader.Find("Standard"));
    }

    static Text MakeText(string name, Transform parent, string text)
    {
        var label = Make(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    static ObjectPool MakePool(string name, GameObject prefab)
    {
        var pool = Make(name + " Pool", null, typeof(ObjectPool)).GetComponent<ObjectPool>();
        pool.objectPrefab = prefab;
        return pool;
    }

    static GameObject MakeTemplate(string name, Vector3 scale, string tag, params Type[] components)
    {
        var prefab = Engine.Template(name, components);
        prefab.transform.localScale = scale;
        if (tag != null)
            prefab.tag = tag;
        return prefab;
    }

    MainScene()
    {
        camera = Make("Main Camera", null, typeof(Camera)).GetComponent<Camera>();
        Transform cameraTransform = camera.transform;
        var gameObject = Make("GameManager", null, typeof(GameManager));
        gameManager = gameObject.GetComponent<GameManager>();
        mixer = new AudioMixer { name = "Mixer" };

        // UI: menu panel with the best-score block and the settings panel, HUD, pause menu, flash.
        var menuPanel = Make("Menu Panel", null, typeof(RectTransform));
        var hidingPlace = Make("Menu Panel Hiding Place", null);
        hidingPlace.transform.localPosition = new Vector3(0f, 1000f, 0f);
        var title = MakeText("Title", menuPanel.transform, "");
        playButton = Make("Play Button", menuPanel.transform, typeof(Image));
        settingsButton = Make("Settings Button", menuPanel.transform, typeof(Image));
        var highScoreBlock = Make("High Score", menuPanel.transform);
        MakeText("Best Label", highScoreBlock.transform, "BEST");
        bestText = MakeText("Best Score", highScoreBlock.transform, "0");
        var settingsPanel = Make("Settings Panel", menuPanel.transform);
        var sfxSlider = Make("SFX Slider", settingsPanel.transform, typeof(Slider)).GetComponent<Slider>();
        var musicSlider = Make("Music Slider", settingsPanel.transform, typeof(Slider)).GetComponent<Slider>();

        var hud = Make("HUD", null);
        scoreText = MakeText("Score", hud.transform, "0");
        leftArrow = Make("Left Arrow", hud.transform, typeof(Image), typeof(SteerArrow)).GetComponent<SteerArrow>();
        leftArrow.axisValue = -1f;
        rightArrow = Make("Right Arrow", hud.transform, typeof(Image), typeof(SteerArrow)).GetComponent<SteerArrow>();
        rightArrow.axisValue = 1f;
        tiltButton = Make("Tilt Button", hud.transform, typeof(Image), typeof(TiltButton)).GetComponent<TiltButton>();
        pauseButton = Make("Pause Button", hud.transform, typeof(Image));
        var stageText = MakeText("Stage Text", hud.transform, "");
        stageText.gameObject.SetActive(false);

        var pauseMenu = Make("Pause Menu", null);
        var pauseBest = MakeText("Pause Best", pauseMenu.transform, "0");
        var pauseStage = MakeText("Pause Stage", pauseMenu.transform, "0");
        resumeButton = Make("Resume Button", pauseMenu.transform, typeof(Image));
        menuButton = Make("Menu Button", pauseMenu.transform, typeof(Image));
        var explosionPanel = Make("Explosion Panel", null, typeof(Image));

        menu = Make("Menu", null, typeof(MenuManager)).GetComponent<MenuManager>();
        menu.mainTransforms = new[] { title.transform, playButton.transform, settingsButton.transform };
        menu.settingsTransform = settingsPanel.transform;
        menu.sfxVolumeSlider = sfxSlider;
        menu.musicVolumeSlider = musicSlider;
        menu.mixer = mixer;

        // The ship, its sensor and its start.
        var playerStart = Make("PlayerStart", null);
        playerStart.transform.position = new Vector3(0f, 0.5f, 0f);
        var ship = Make("Ship", null, typeof(Rigidbody), typeof(BoxCollider), typeof(Player), typeof(Trail));
        ship.tag = "Player";
        ship.transform.localScale = new Vector3(1.5f, 0.5f, 2f);
        Make("Sensor", ship.transform, typeof(BoxCollider)).tag = "PlayerSensor";
        player = ship.GetComponent<Player>();
        player.camera = camera;
        player.cameraOffset = new Vector3(0f, 4f, -10f);
        player.shipY = 0.5f;
        player.scoreText = scoreText;
        player.gameManager = gameManager;
        player.playerStart = playerStart.transform;
        trail = ship.GetComponent<Trail>();
        trail.trailMaterial = Blank();
        trail.widthStart = 1f;
        trail.widthEnd = 0f;
        trail.lifeTime = 1f;
        trail.changeTime = 0.5f;

        // Road and terrain.
        roadManager = Make("Road", null, typeof(RoadManager)).GetComponent<RoadManager>();
        roadManager.roadSegmentPrefab = MakeTemplate("Road Segment", Vector3.one, null, typeof(MeshFilter), typeof(MeshRenderer), typeof(RepeatObject));
        roadManager.cameraTransform = cameraTransform;
        roadManager.roadHeight = -0.5f;
        roadManager.count = 30;
        roadManager.size = 24;

        var terrainPrefab = MakeTemplate("Terrain Piece", Vector3.one, null, typeof(RepeatObject));
        foreach (var x in new[] { -40f, 40f })
        {
            var side = Make("Side", terrainPrefab.transform);
            side.tag = "TerrainPiece";
            side.transform.localPosition = new Vector3(x, 0f, 0f);
            side.transform.localScale = new Vector3(20f, 1f, 41f);
        }
        terrainManager = Make("Terrain", null, typeof(TerrainManager)).GetComponent<TerrainManager>();
        terrainManager.terrainPrefab = terrainPrefab;
        terrainManager.terrainBase = Make("Terrain Base", null).transform;
        terrainManager.terrainBase.position = new Vector3(0f, -150f, 0f);
        terrainManager.cameraTransform = cameraTransform;
        terrainManager.count = 10;
        terrainManager.terrainPieceSize = 41;

        // Obstacles, their templates and pools, and the checkpoint.
        var obstaclePrefab = MakeTemplate("Obstacle", new Vector3(11.5f, 3f, 2f), "Obstacle", typeof(BoxCollider), typeof(Obstacle), typeof(RemoveOffscreen));
        var holePrefab = MakeTemplate("MiddleHole", Vector3.one, null, typeof(Obstacle), typeof(RemoveOffscreen));
        foreach (var x in new[] { -6f, 6f })
        {
            var wall = Make("Wall", holePrefab.transform, typeof(BoxCollider));
            wall.tag = "Obstacle";
            wall.transform.localPosition = new Vector3(x, 0f, 0f);
            wall.transform.localScale = new Vector3(8f, 3f, 2f);
        }
        var movingPrefab = MakeTemplate("MovingObstacle", new Vector3(6f, 3f, 2f), "Obstacle", typeof(BoxCollider), typeof(Obstacle), typeof(RemoveOffscreen), typeof(MovingObstacle));
        movingPrefab.GetComponent<MovingObstacle>().leftX = -7f;
        movingPrefab.GetComponent<MovingObstacle>().rightX = 7f;
        var jumpPadPrefab = MakeTemplate("JumpPad", new Vector3(4f, 1f, 4f), "JumpPad", typeof(BoxCollider), typeof(RemoveOffscreen));
        jumpPadPrefab.GetComponent<BoxCollider>().isTrigger = true;
        var diamondPrefab = MakeTemplate("Diamond", Vector3.one, null, typeof(MeshRenderer));

        var checkpointObject = Make("Checkpoint", null, typeof(BoxCollider), typeof(MeshRenderer), typeof(AudioSource), typeof(Checkpoint));
        checkpointObject.transform.localScale = new Vector3(20f, 4f, 1f);
        checkpointObject.GetComponent<BoxCollider>().isTrigger = true;
        checkpoint = checkpointObject.GetComponent<Checkpoint>();
        checkpoint.defaultMaterial = Blank();
        checkpoint.activatedMaterial = Blank();
        checkpointObject.SetActive(false);

        var obstacles = Make("Obstacles", null, typeof(ObstacleManager));
        obstacleManager = obstacles.GetComponent<ObstacleManager>();
        obstacleManager.leftX = -4.25f;
        obstacleManager.middleX = 0f;
        obstacleManager.rightX = 4.25f;
        obstacleManager.obstY = 1f;
        obstacleManager.checkpointY = 0f;
        obstacleManager.distance = 40f;
        obstacleManager.distanceFromPlayer = 200f;
        obstacleManager.obstPool = MakePool("Obstacle", obstaclePrefab);
        obstacleManager.middleHolePool = MakePool("MiddleHole", holePrefab);
        obstacleManager.jumpPadPool = MakePool("JumpPad", jumpPadPrefab);
        obstacleManager.movingObstaclePool = MakePool("MovingObstacle", movingPrefab);
        obstacleManager.diamondPool = MakePool("Diamond", diamondPrefab);
        obstacleManager.player = player;
        obstacleManager.cameraTransform = cameraTransform;
        obstacleManager.checkpoint = checkpoint;
        obstacles.SetActive(false);

        // The explosion: four cubes and four lines.
        var explosionPrefab = MakeTemplate("Explosion", Vector3.one, null, typeof(Explosion), typeof(AudioSource));
        var explosion = explosionPrefab.GetComponent<Explosion>();
        explosion.cubes = new Transform[4];
        explosion.lines = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            explosion.cubes[i] = Make("Cube", explosionPrefab.transform, typeof(MeshRenderer)).transform;
            explosion.lines[i] = Make("Line", explosionPrefab.transform, typeof(MeshRenderer)).transform;
        }

        sun = Make("Sun", null, typeof(Sun)).GetComponent<Sun>();
        sun.cameraTransform = cameraTransform;
        sun.distance = 600f;
        starfield = Make("Starfield", null, typeof(InfiniteStarfield)).GetComponent<InfiniteStarfield>();
        starfield.viewPoint = cameraTransform;
        starfield.distance = 800f;

        gameManager.explosionPanel = explosionPanel;
        gameManager.explosionPool = MakePool("Explosion", explosionPrefab);
        gameManager.player = player;
        gameManager.obstacleManager = obstacleManager;
        gameManager.roadManager = roadManager;
        gameManager.terrainManager = terrainManager;
        gameManager.checkpoint = checkpoint;
        gameManager.stageText = stageText;
        gameManager.stage = 0;
        gameManager.nextGoal = 20;
        gameManager.menuPanelTransform = menuPanel.transform;
        gameManager.menuPanelHidingTransform = hidingPlace.transform;
        gameManager.highScoreTransform = highScoreBlock.transform;
        gameManager.highScoreTexts = new[] { bestText, pauseBest };
        gameManager.stageTexts = new[] { pauseStage };
        gameManager.hudTransform = hud.transform;
        gameManager.pauseMenuTransform = pauseMenu.transform;
        gameManager.mixer = mixer;
    }
}
