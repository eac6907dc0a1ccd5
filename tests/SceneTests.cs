/*
 * Drives the Main scene through Engine, frame by frame, and checks the game end to end: settings,
 * the menu slide, steering, obstacle placement and pooling, stages, crashes, pause and scenery.
 * Each test builds a fresh world, and tests move time forward with Engine.Run for a span of
 * seconds or Engine.Frame for a single frame. Input arrives in two ways: pointer events called
 * directly on the scene's buttons, or keys sent through Engine.Press and Engine.Hold. Most tests
 * first tune fields on the managers, such as stage, stageCount, nextGoal and score, to reach a
 * situation quickly, and then assert on positions, pools and UI.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// The game's jobs, each through the Main scene as example/ builds it and the stand-in's frames.
public class SceneTests
{
    /// <summary>
    /// The scene under test. It is replaced when a test reloads it; after BackToMenu, the rebuilt
    /// scene is read through MainScene.Current instead.
    /// </summary>
    MainScene scene;

    /// <summary>
    /// The order matters. Engine.Reset clears the world, DeleteAll empties stored prefs, and the
    /// static Android input fields are zeroed because they would otherwise keep a tilt or steer
    /// from an earlier test. The scene loads last, so it starts from those cleared values.
    /// </summary>
    public SceneTests()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        AndroidInputManager.horizontalAxis = 0f;
        AndroidInputManager.tiltButton = false;
        scene = MainScene.Load();
    }

    /// <summary>
    /// Read on every access, so it always reflects the latest frame.
    /// </summary>
    Vector3 Ship { get { return scene.player.transform.position; } }

    /// <summary>
    /// Menu slide tests show that state reaches PLAY after about 0.5 + one frame + 0.6 seconds.
    /// Running 1.1 seconds therefore leaves the run under way.
    /// </summary>
    void StartRun()
    {
        scene.gameManager.StartPlaying();
        Engine.Run(1.1f);
    }

    /// <summary>Without its own collider the ship hits nothing; its sensor still touches checkpoints.</summary>
    void MakeShipUnhittable()
    {
        UnityEngine.Object.Destroy(scene.player.GetComponent<BoxCollider>());
    }

    /// <summary>
    /// Returns z values sorted ascending, so [0] is the nearest object and Last() the furthest
    /// along the track.
    /// </summary>
    static float[] ActiveZ<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Select(c => c.transform.position.z).OrderBy(z => z).ToArray();
    }

    [Fact]
    public void SettingsStoreTheVolumesAndANewSceneStartsWithThem()
    {
        // The settings panel replaces the play button.
        scene.menu.ShowSettings();
        Assert.True(scene.menu.settingsTransform.gameObject.activeInHierarchy);
        Assert.False(scene.playButton.activeInHierarchy);

        // Slider.value is a plain property here and raises no event, so each change handler is
        // called by hand after its slider is set.
        scene.menu.sfxVolumeSlider.value = 0.25f;
        scene.menu.SFXVolumeChanged();
        scene.menu.musicVolumeSlider.value = 1f;
        scene.menu.MusicVolumeChanged();
        // The raw slider value 0.25 is stored in PlayerPrefs, while the mixer receives -37 for
        // 0.25 and 2 for 1. The test fixes those mixer values.
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("tiltwave_sfx_volume", 0f));
        scene.mixer.GetFloat("sfxVolume", out float sfx);
        scene.mixer.GetFloat("musicVolume", out float music);
        Assert.Equal(-37f, sfx);
        Assert.Equal(2f, music);

        // Deleting the file first proves that ShowMainScreen itself calls PlayerPrefs.Save, which
        // writes tab-separated key, type and invariant-culture value lines. The float 1 is written
        // as "1".
        File.Delete("PlayerPrefs.txt");
        scene.menu.ShowMainScreen();
        Assert.Contains("tiltwave_music_volume\tfloat\t1", File.ReadAllText("PlayerPrefs.txt"));
        Assert.True(scene.playButton.activeInHierarchy);
        Assert.False(scene.menu.settingsTransform.gameObject.activeInHierarchy);

        // PlayerPrefs memory is not cleared here, so the new scene applies the stored sfx volume
        // to the mixer when it loads, and the music slider shows the stored 1.
        scene = MainScene.Load();
        scene.mixer.GetFloat("sfxVolume", out sfx);
        Assert.Equal(-37f, sfx);
        scene.menu.ShowSettings();
        Assert.Equal(1f, scene.menu.musicVolumeSlider.value);
    }

    [Fact]
    public void PlaySlidesTheMenuOutThenStartsTheRun()
    {
        scene.gameManager.StartPlaying();
        // Half a second into the slide, the offset is 0.125 and the state is still MENU.
        Engine.Run(0.5f);
        Assert.Equal(0.125, scene.gameManager.menuPanelOffset, 0.01);
        // The panel follows in the next Update.
        Engine.Frame();
        Assert.Equal(125, scene.gameManager.menuPanelTransform.localPosition.y, 1.0);
        Assert.Equal(GameManager.GameState.MENU, scene.gameManager.state);

        // Another 0.6 seconds completes the slide at offset 1. Then the state flips to PLAY, the
        // HUD appears, the menu panel hides and the obstacle manager becomes active.
        Engine.Run(0.6f);
        Assert.Equal(GameManager.GameState.PLAY, scene.gameManager.state);
        Assert.Equal(1f, scene.gameManager.menuPanelOffset);
        Assert.True(scene.gameManager.hudTransform.gameObject.activeInHierarchy);
        Assert.False(scene.gameManager.menuPanelTransform.gameObject.activeInHierarchy);
        Assert.True(scene.obstacleManager.gameObject.activeInHierarchy);
    }

    [Fact]
    public void ArrowsSteerIntoALaneTiltTakesTheOuterLaneAndCJumps()
    {
        // With the collider removed, no obstacle can end the run during the several seconds of
        // steering.
        MakeShipUnhittable();
        StartRun();
        // The handlers are called directly with an empty PointerEventData, because nothing
        // dispatches pointer events here.
        IPointerDownHandler right = scene.rightArrow;
        right.OnPointerDown(new PointerEventData());
        Engine.Run(0.3f);
        ((IPointerUpHandler)scene.rightArrow).OnPointerUp(new PointerEventData());
        // After the arrow is held for 0.3 seconds and released, 3 seconds let the ship settle at x
        // = 4, within 0.15.
        Engine.Run(3f);
        Assert.Equal(4, Ship.x, 0.15);

        // Tilting while moving right from lane 1 takes the outer lane and rolls the ship.
        right.OnPointerDown(new PointerEventData());
        Engine.Run(0.1f);
        ((IPointerDownHandler)scene.tiltButton).OnPointerDown(new PointerEventData());
        Engine.Run(1f);
        // The tilt carries the ship to x = 8. A local right axis whose y exceeds 0.8 means the
        // ship has rolled past about 53 degrees.
        Assert.Equal(8, Ship.x, 0.3);
        Assert.True((scene.player.transform.rotation * Vector3.right).y > 0.8f);
        ((IPointerUpHandler)scene.tiltButton).OnPointerUp(new PointerEventData());
        ((IPointerUpHandler)scene.rightArrow).OnPointerUp(new PointerEventData());

        // Press counts for one frame only, because Input.BeginFrame moves it into the down set and
        // then clears it. One second later the jump is above y = 5, and 4 seconds after that the
        // ship is back at 0.5.
        Engine.Press(KeyCode.C);
        Engine.Run(1f);
        Assert.True(Ship.y > 5f);
        Engine.Run(4f);
        Assert.Equal(0.5, Ship.y, 0.01);
    }

    [Fact]
    public void ObstaclesComeOneDistanceApartAndScoreWhenPassed()
    {
        MakeShipUnhittable();
        // Three obstacles per stage, so a checkpoint follows soon after.
        scene.obstacleManager.stageCount = 3;
        StartRun();
        // By 4.5 seconds, two obstacles are out, 40 apart at stage 0, and both lie ahead of the
        // ship.
        Engine.Run(4.5f);

        float[] placed = ActiveZ<Obstacle>();
        Assert.Equal(2, placed.Length);
        Assert.Equal(40f, placed[1] - placed[0], 3);
        Assert.True(placed[0] > Ship.z);

        // The ship steps up to the nearest obstacle's z. One more frame lets the pass register as
        // score 1, both on screen and as the stored high score.
        while (Ship.z < placed[0])
            Engine.Frame();
        Engine.Frame();
        Assert.Equal("1", scene.scoreText.text);
        Assert.Equal(1, PlayerScore.Get());

        // Behind the camera it goes back to its pool.
        var passed = UnityEngine.Object.FindObjectsOfType<Obstacle>().First(o => o.transform.position.z == placed[0]);
        // The exact float match above works because the z value is read from the same unmoved
        // transform. After 0.5 seconds the passed obstacle is deactivated.
        Engine.Run(0.5f);
        Assert.False(passed.gameObject.activeInHierarchy);

        Engine.Run(1f);
        // The checkpoint sits 80 past the last obstacle, which is two 40-unit gaps.
        float last = ActiveZ<Obstacle>().Last();
        Assert.True(scene.checkpoint.gameObject.activeInHierarchy);
        Assert.Equal(last + 80f, scene.checkpoint.transform.position.z);
    }

    [Fact]
    public void APassedObstacleGoesBackToThePoolItCameFrom()
    {
        MakeShipUnhittable();
        // At stage 2 the first obstacle comes from the moving pool. The loop below waits until
        // that pool has handed it out.
        scene.gameManager.stage = 2;
        scene.obstacleManager.stageCount = 1;
        StartRun();
        var pool = scene.obstacleManager.movingObstaclePool;
        while (pool.activeCount == 0)
            Engine.Frame();

        // The first obstacle of stage two moves; once passed, its own pool hands it out again.
        var moving = UnityEngine.Object.FindObjectsOfType<MovingObstacle>().Single().gameObject;
        // After 8 seconds it has been passed and returned. Obtain then gives back the very same
        // object, which shows it went to the pool it came from.
        Engine.Run(8f);
        Assert.False(moving.activeInHierarchy);
        Assert.Equal(0, pool.activeCount);
        Assert.Same(moving, pool.Obtain());
    }

    [Fact]
    public void AStageAdvanceWaitsUntilEveryObstacleHasPassed()
    {
        MakeShipUnhittable();
        scene.obstacleManager.stageCount = 3;
        StartRun();
        // An active checkpoint means all three obstacles of the stage are placed.
        while (!scene.checkpoint.gameObject.activeInHierarchy)
            Engine.Frame();

        // The z is recorded so the jump after the advance can be measured.
        float z = scene.obstacleManager.currentZ;
        scene.obstacleManager.StageAdvance();
        Engine.Frame();
        // One frame after StageAdvance, the three obstacles still count, so the advance is held
        // back.
        Assert.Equal(3, scene.obstacleManager.currentObstacleCount);
        // The 600-frame cap ends the loop if the count never changes. Once it does, no obstacle is
        // left and currentZ has moved 320, eight gaps of 40.
        for (int i = 0; i < 600 && scene.obstacleManager.currentObstacleCount == 3; i++)
            Engine.Frame();
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Obstacle>());
        Assert.Equal(z + 320f, scene.obstacleManager.currentZ);
    }

    [Fact]
    public void ATouchedCheckpointAfterTheGoalOpensTheNextFasterStage()
    {
        MakeShipUnhittable();
        scene.obstacleManager.stageCount = 3;
        // A goal of 3 equals the stage's three obstacles, so passing them all reaches it.
        scene.gameManager.nextGoal = 3;
        StartRun();
        while (!scene.checkpoint.gameObject.activeInHierarchy)
            Engine.Frame();

        // Something other than the PlayerSensor does not count.
        var other = new GameObject("Other", typeof(Rigidbody), typeof(BoxCollider));
        // Gravity is off so the intruder stays on the checkpoint for the whole 0.1 seconds. It is
        // destroyed afterwards so it cannot touch anything later.
        other.GetComponent<Rigidbody>().useGravity = false;
        other.transform.position = scene.checkpoint.transform.position;
        Engine.Run(0.1f);
        Assert.False(scene.checkpoint.activated);
        UnityEngine.Object.Destroy(other);

        // The speed is taken before the stage changes, to compare with it afterwards.
        float speed = scene.player.GetComponent<Rigidbody>().velocity.z;
        while (scene.gameManager.stage == 0)
            Engine.Frame();
        Assert.True(scene.checkpoint.activated);
        // With score 3 at the goal, nextGoal moves from 3 to 6 and the "STAGE 1" banner shows for
        // less than 0.6 seconds. The gap becomes 50 and the ship is faster.
        Assert.Equal(3, scene.player.score);
        Assert.Equal(6, scene.gameManager.nextGoal);
        Assert.True(scene.gameManager.stageText.gameObject.activeInHierarchy);
        Assert.Equal("STAGE 1", scene.gameManager.stageText.text);
        Engine.Run(0.6f);
        Assert.False(scene.gameManager.stageText.gameObject.activeInHierarchy);
        Assert.Equal(50f, scene.obstacleManager.distance);
        Assert.True(scene.player.GetComponent<Rigidbody>().velocity.z > speed);

        // New obstacles follow after an eight-gap stretch.
        float checkpointZ = scene.checkpoint.transform.position.z;
        // The first new obstacle lies more than 200 past the checkpoint, far beyond a single
        // 50-unit gap.
        Engine.Run(3f);
        float[] next = ActiveZ<Obstacle>().Where(z => z > checkpointZ).ToArray();
        Assert.NotEmpty(next);
        Assert.True(next[0] > checkpointZ + 200f);
    }

    [Fact]
    public void HittingAnObstacleExplodesTheShipAndResetsTheRunAtTheLastGoal()
    {
        // The ship keeps its collider here so the hit can happen.
        StartRun();
        Engine.Run(2f);
        // The stage, goal and score are set by hand to see where the reset puts the run.
        scene.gameManager.stage = 1;
        scene.gameManager.nextGoal = 40;
        scene.player.score = 25;
        // This obstacle comes straight from the pool, gets its references by hand, and is placed 3
        // ahead of and 0.5 above the ship, so the ship runs into it within 0.1 seconds.
        var obstacle = scene.obstacleManager.obstPool.Obtain();
        obstacle.GetComponent<Obstacle>().player = scene.player;
        obstacle.GetComponent<RemoveOffscreen>().cameraTransform = scene.camera.transform;
        obstacle.transform.position = Ship + new Vector3(0f, 0.5f, 3f);

        Engine.Run(0.1f);
        Assert.False(scene.player.gameObject.activeInHierarchy);
        var explosion = UnityEngine.Object.FindObjectsOfType<Explosion>().Single();
        Assert.True(explosion.GetComponent<AudioSource>().isPlaying);
        Engine.Run(0.1f);
        Assert.True(scene.gameManager.explosionPanel.activeInHierarchy);
        Assert.True(scene.gameManager.isGameOvering);

        // After 1.45 more seconds, 25 remains the stored high score and the run resumes at score
        // 20. The ship is back near z = 0, obstacles are cleared, both scenery sets restart at z =
        // 0 and currentZ is 400.
        Engine.Run(1.45f);
        Assert.True(scene.player.gameObject.activeInHierarchy);
        Assert.False(scene.gameManager.explosionPanel.activeInHierarchy);
        Assert.False(explosion.gameObject.activeInHierarchy);
        Assert.Equal(25, PlayerScore.Get());
        Assert.Equal(20, scene.player.score);
        Assert.True(Ship.z < 5f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Obstacle>());
        var scenery = UnityEngine.Object.FindObjectsOfType<RepeatObject>();
        Assert.Equal(0f, scenery.Where(r => r.GetComponent<MeshFilter>() != null).Min(r => r.transform.position.z));
        Assert.Equal(0f, scenery.Where(r => r.GetComponent<MeshFilter>() == null).Min(r => r.transform.position.z));
        Assert.Equal(400f, scene.obstacleManager.currentZ);

        // Key E ends the run the same way.
        Engine.Press(KeyCode.E);
        // A pressed key is only seen at the next frame's BeginFrame, so one frame is enough.
        Engine.Frame();
        Assert.False(scene.player.gameObject.activeInHierarchy);
    }

    [Fact]
    public void PauseStopsShipAndTimeUntilResumeAndMenuRebuildsTheScene()
    {
        StartRun();
        // Sets the high score that the pause menu's second high-score text shows as "7".
        PlayerScore.Update(7);
        scene.gameManager.PauseGame();
        // One frame lets the pause take effect before the position and time are sampled.
        Engine.Frame();
        Vector3 at = Ship;
        float time = Time.time;
        // Time.time stands still while timeScale is 0, so neither the ship's z nor the time moves
        // during this second.
        Engine.Run(1f);
        Assert.Equal(at.z, Ship.z);
        Assert.Equal(time, Time.time);
        Assert.True(scene.gameManager.pauseMenuTransform.gameObject.activeInHierarchy);
        Assert.False(scene.gameManager.hudTransform.gameObject.activeInHierarchy);
        Assert.Equal("7", scene.gameManager.highScoreTexts[1].text);
        Assert.Equal("0", scene.gameManager.stageTexts[0].text);

        scene.gameManager.UnpauseGame();
        Engine.Run(0.5f);
        // About 20 units in 0.5 seconds after unpausing, within 1.
        Assert.Equal(at.z + 20f, Ship.z, 1.0);
        Assert.False(scene.gameManager.pauseMenuTransform.gameObject.activeInHierarchy);

        scene.gameManager.PauseGame();
        var old = scene.gameManager;
        old.BackToMenu();
        // LoadScene only records a pending scene, and the swap happens at the end of a frame. Two
        // frames are run before the new scene is read.
        Engine.Frame();
        Engine.Frame();
        Assert.NotSame(old, MainScene.Current.gameManager);
        // The reference is still held, but Unity-style equality reports a destroyed object as
        // null.
        Assert.True(old == null);
        Assert.Equal(GameManager.GameState.MENU, MainScene.Current.gameManager.state);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(MainScene.Current.playButton.activeInHierarchy);
    }

    [Fact]
    public void SceneryRepeatsAheadAndTheTrailKeepsOnlyItsLifetime()
    {
        // There are 30 road segments, each a mesh with three submeshes, the third drawn as lines.
        var road = UnityEngine.Object.FindObjectsOfType<MeshFilter>().Where(f => f.GetComponent<RepeatObject>() != null).ToArray();
        Assert.Equal(30, road.Length);
        Assert.Equal(3, road[0].mesh.subMeshCount);
        Assert.Equal(MeshTopology.Lines, road[0].mesh.GetTopology(2));
        // These are found before time moves, by their starting z = 0, so their later positions
        // show how far they were sent ahead.
        var firstSegment = road.First(f => f.transform.position.z == 0f).transform;
        var firstTerrain = UnityEngine.Object.FindObjectsOfType<RepeatObject>().First(r => r.transform.position.y == -150f && r.transform.position.z == 0f).transform;
        var trailMesh = UnityEngine.Object.FindObjectsOfType<MeshFilter>().Single(f => f.gameObject.name == "TrailShip").mesh;

        Engine.Run(0.5f);
        // Vertex counts are sampled at 0.5 and 2.5 seconds. The trail grows at first and then
        // stops growing.
        int early = trailMesh.vertices.Length;
        Engine.Run(2f);
        int full = trailMesh.vertices.Length;
        Engine.Run(1f);

        // After 3.5 seconds the first road segment is at 720 and the first terrain at 410. Sun and
        // starfield stay fixed distances ahead of the camera.
        Assert.Equal(720f, firstSegment.position.z);
        Assert.Equal(410f, firstTerrain.position.z);
        float cameraZ = scene.camera.transform.position.z;
        Assert.Equal(cameraZ + 600f, scene.sun.transform.position.z);
        Assert.Equal(cameraZ + 800f, scene.starfield.transform.position.z);
        Assert.True(early > 0 && early < full);
        // Points last one second: the ship moves in 50 physics steps a second, two vertices each.
        Assert.InRange(full, 96, 106);
        // 100 vertices is the expected count; the range allows a few steps either way, and the
        // count holds there a second later.
        Assert.InRange(trailMesh.vertices.Length, 96, 106);
    }

    [Fact]
    public void TheFirstObstacleOfStageOneIsAJumpWithThreeDiamonds()
    {
        scene.gameManager.stage = 1;
        // At stage 1 the first obstacle is a jump block.
        StartRun();
        while (scene.obstacleManager.currentObstacleCount == 0)
            Engine.Frame();

        var block = UnityEngine.Object.FindObjectsOfType<Obstacle>().Single().transform;
        Assert.Equal(new Vector3(6f, 3f, 2f), block.localScale);
        Assert.Equal(0f, block.position.x);
        // z is the base point: the block stands 50 past it, and the pad sits at the same z on
        // either side, at ±7.9.
        float z = block.position.z - 50f;
        var pad = UnityEngine.Object.FindObjectsOfType<Transform>().Single(t => t.gameObject.tag == "JumpPad");
        Assert.Contains(pad.position.x, new[] { -7.9f, 7.9f });
        Assert.Equal(z + 50f, pad.position.z);

        var diamonds = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.name == "Diamond(Clone)").OrderBy(t => t.position.z).ToArray();
        Assert.Equal(3, diamonds.Length);
        // The first diamond hangs over the pad, the second in the centre, and the third on the
        // side opposite the pad, at heights 18, 22 and 17.
        Assert.Equal(new Vector3(pad.position.x, 18f, z + 50f + 9f), diamonds[0].position);
        Assert.Equal(new Vector3(0f, 22f, z + 100f + 5f), diamonds[1].position);
        Assert.Equal(new Vector3(-pad.position.x, 17f, z + 150f + 9f), diamonds[2].position);
    }

    [Fact]
    public void OnPlayStateIsRaisedWhenPlayStartsAndOnResumeOnly()
    {
        int told = 0;
        GameManager.PlayStateAction listener = () => told++;
        // OnPlayState is static, so the listener is removed in finally. That keeps it from
        // outliving this test even when an assertion fails.
        GameManager.OnPlayState += listener;
        try
        {
            StartRun();
            Assert.Equal(1, told);
            scene.gameManager.PauseGame();
            Engine.Frame();
            Assert.Equal(1, told);
            scene.gameManager.UnpauseGame();
            // Unpausing raises the event at once, with no frame needed. Pausing does not raise it.
            Assert.Equal(2, told);
        }
        finally
        {
            GameManager.OnPlayState -= listener;
        }
    }
}
