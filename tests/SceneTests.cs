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
    MainScene scene;

    public SceneTests()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        AndroidInputManager.horizontalAxis = 0f;
        AndroidInputManager.tiltButton = false;
        scene = MainScene.Load();
    }

    Vector3 Ship { get { return scene.player.transform.position; } }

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

    static float[] ActiveZ<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Select(c => c.transform.position.z).OrderBy(z => z).ToArray();
    }

    [Fact]
    public void SettingsStoreTheVolumesAndANewSceneStartsWithThem()
    {
        scene.menu.ShowSettings();
        Assert.True(scene.menu.settingsTransform.gameObject.activeInHierarchy);
        Assert.False(scene.playButton.activeInHierarchy);

        scene.menu.sfxVolumeSlider.value = 0.25f;
        scene.menu.SFXVolumeChanged();
        scene.menu.musicVolumeSlider.value = 1f;
        scene.menu.MusicVolumeChanged();
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("tiltwave_sfx_volume", 0f));
        scene.mixer.GetFloat("sfxVolume", out float sfx);
        scene.mixer.GetFloat("musicVolume", out float music);
        Assert.Equal(-37f, sfx);
        Assert.Equal(2f, music);

        File.Delete("PlayerPrefs.txt");
        scene.menu.ShowMainScreen();
        Assert.Contains("tiltwave_music_volume\tfloat\t1", File.ReadAllText("PlayerPrefs.txt"));
        Assert.True(scene.playButton.activeInHierarchy);
        Assert.False(scene.menu.settingsTransform.gameObject.activeInHierarchy);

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
        Engine.Run(0.5f);
        Assert.Equal(0.125, scene.gameManager.menuPanelOffset, 0.01);
        // The panel follows in the next Update.
        Engine.Frame();
        Assert.Equal(125, scene.gameManager.menuPanelTransform.localPosition.y, 1.0);
        Assert.Equal(GameManager.GameState.MENU, scene.gameManager.state);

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
        StartRun();
        IPointerDownHandler right = scene.rightArrow;
        right.OnPointerDown(new PointerEventData());
        Engine.Run(0.3f);
        ((IPointerUpHandler)scene.rightArrow).OnPointerUp(new PointerEventData());
        Engine.Run(3f);
        Assert.Equal(4, Ship.x, 0.15);

        // Tilting while moving right from lane 1 takes the outer lane and rolls the ship.
        right.OnPointerDown(new PointerEventData());
        Engine.Run(0.1f);
        ((IPointerDownHandler)scene.tiltButton).OnPointerDown(new PointerEventData());
        Engine.Run(1f);
        Assert.Equal(8, Ship.x, 0.3);
        Assert.True((scene.player.transform.rotation * Vector3.right).y > 0.8f);
        ((IPointerUpHandler)scene.tiltButton).OnPointerUp(new PointerEventData());
        ((IPointerUpHandler)scene.rightArrow).OnPointerUp(new PointerEventData());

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
        scene.obstacleManager.stageCount = 3;
        StartRun();
        Engine.Run(4.5f);

        float[] placed = ActiveZ<Obstacle>();
        Assert.Equal(2, placed.Length);
        Assert.Equal(40f, placed[1] - placed[0], 3);
        Assert.True(placed[0] > Ship.z);

        while (Ship.z < placed[0])
            Engine.Frame();
        Engine.Frame();
        Assert.Equal("1", scene.scoreText.text);
        Assert.Equal(1, PlayerScore.Get());

        // Behind the camera it goes back to its pool.
        var passed = UnityEngine.Object.FindObjectsOfType<Obstacle>().First(o => o.transform.position.z == placed[0]);
        Engine.Run(0.5f);
        Assert.False(passed.gameObject.activeInHierarchy);

        Engine.Run(1f);
        float last = ActiveZ<Obstacle>().Last();
        Assert.True(scene.checkpoint.gameObject.activeInHierarchy);
        Assert.Equal(last + 80f, scene.checkpoint.transform.position.z);
    }
}
