using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the Main scene on the engine stand-in and plays it from typed commands, one a line, each
/// standing for what a player does on the device. After each command it prints what the screen shows.
/// </summary>
public static class Program
{
    static readonly string[] Kinds = { "Obstacle", "MiddleHole", "MovingObstacle", "JumpPad", "Diamond" };
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public static void Main()
    {
        MainScene.Load();
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            string error = words.Length > 2 ? "unknown command: " + line.Trim() : Do(words[0], words.Length > 1 ? words[1] : null);
            Console.WriteLine(error ?? Screen());
        }
        // As the engine does on quit.
        PlayerPrefs.Save();
    }

    /// <summary>Carries out one command and runs a frame; returns what was wrong with it, or null.</summary>
    static string Do(string command, string argument)
    {
        var scene = MainScene.Current;
        bool takesArgument = command == "sfx" || command == "music" || command == "press" || command == "release" || command == "key" || command == "wait";
        if (takesArgument != (argument != null))
            return takesArgument ? command + " needs a value" : "unknown command: " + command + " " + argument;

        switch (command)
        {
            case "play": return Click(scene.playButton, scene.gameManager.StartPlaying);
            case "pause": return Click(scene.pauseButton, scene.gameManager.PauseGame);
            case "resume": return Click(scene.resumeButton, scene.gameManager.UnpauseGame);
            case "menu":
                // The scene is built again at the end of that frame, and starts in the next one.
                string error = Click(scene.menuButton, scene.gameManager.BackToMenu);
                if (error == null)
                    Engine.Frame();
                return error;
            case "settings": return Click(scene.settingsButton, scene.menu.ShowSettings);
            case "back": return Click(scene.menu.settingsTransform.gameObject, scene.menu.ShowMainScreen);
            case "sfx": return Slide(scene.menu.sfxVolumeSlider, argument, scene.menu.SFXVolumeChanged);
            case "music": return Slide(scene.menu.musicVolumeSlider, argument, scene.menu.MusicVolumeChanged);
            case "press":
            case "release":
                return Pointer(command == "press", argument);
            case "key":
                if (argument != "C" && argument != "E")
                    return "unknown key: " + argument + " (C or E)";
                Engine.Press(argument == "C" ? KeyCode.C : KeyCode.E);
                Engine.Frame();
                return null;
            case "wait":
                if (!float.TryParse(argument, NumberStyles.Float, Invariant, out float seconds) || seconds <= 0f || seconds > 3600f)
                    return "bad number of seconds: " + argument;
                Engine.Run(seconds);
                return null;
            default:
                return "unknown command: " + command;
        }
    }

    static string Click(GameObject button, Action onClick)
    {
        if (!button.activeInHierarchy)
            return "not on screen: " + button.name;
        onClick();
        Engine.Frame();
        return null;
    }

    /// <summary>Moves the slider and calls what its change event is wired to.</summary>
    static string Slide(Slider slider, string argument, Action onValueChanged)
    {
        if (!float.TryParse(argument, NumberStyles.Float, Invariant, out float value) || value < 0f || value > 1f)
            return "bad volume (0 to 1): " + argument;
        if (!slider.gameObject.activeInHierarchy)
            return "not on screen: " + slider.gameObject.name;
        slider.value = value;
        onValueChanged();
        Engine.Frame();
        return null;
    }

    static string Pointer(bool down, string which)
    {
        var scene = MainScene.Current;
        Component target = which == "left" ? scene.leftArrow : which == "right" ? scene.rightArrow : which == "tilt" ? (Component)scene.tiltButton : null;
        if (target == null)
            return "unknown button: " + which + " (left, right or tilt)";
        if (!down)
            ((IPointerUpHandler)target).OnPointerUp(new PointerEventData());
        else if (!target.gameObject.activeInHierarchy)
            return "not on screen: " + target.gameObject.name;
        else
            ((IPointerDownHandler)target).OnPointerDown(new PointerEventData());
        Engine.Frame();
        return null;
    }

    static string Screen()
    {
        var scene = MainScene.Current;
        var game = scene.gameManager;
        var parts = new List<string>
        {
            string.Format(Invariant, "t={0:F2} {1} stage {2} score {3} best {4}", Time.time, game.state, game.stage, scene.scoreText.text, scene.bestText.text)
        };
        if (game.stageText.gameObject.activeInHierarchy)
            parts.Add(game.stageText.text);
        if (game.menuPanelTransform.gameObject.activeInHierarchy)
            parts.Add(scene.menu.settingsTransform.gameObject.activeInHierarchy ? "[settings panel]" : "[menu]");
        if (game.pauseMenuTransform.gameObject.activeInHierarchy)
            parts.Add("[pause menu]");
        if (game.explosionPanel.activeInHierarchy)
            parts.Add("[flash]");

        Transform ship = scene.player.transform;
        Vector3 right = ship.rotation * Vector3.right;
        double roll = Math.Atan2(right.y, right.x) * 180.0 / Math.PI;
        parts.Add(scene.player.gameObject.activeInHierarchy
            ? string.Format(Invariant, "ship ({0:F1}, {1:F1}, {2:F1}) roll {3:F0}", ship.position.x, ship.position.y, ship.position.z, roll)
            : "ship exploded");
        scene.mixer.GetFloat("sfxVolume", out float sfx);
        scene.mixer.GetFloat("musicVolume", out float music);
        parts.Add(string.Format(Invariant, "sfx {0:F1} dB music {1:F1} dB", sfx, music));

        var ahead = UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => t.parent == null && t.position.z >= ship.position.z && Kinds.Contains(t.gameObject.name.Replace("(Clone)", "")))
            .OrderBy(t => t.position.z)
            .Take(6)
            .Select(t => string.Format(Invariant, "{0}({1:F1}, {2:F0})", t.gameObject.name.Replace("(Clone)", ""), t.position.x, t.position.z));
        string second = "  ahead: " + string.Join(" ", ahead.DefaultIfEmpty("nothing"));
        if (scene.checkpoint.gameObject.activeInHierarchy)
            second += string.Format(Invariant, " | checkpoint z {0:F0} {1}", scene.checkpoint.transform.position.z, scene.checkpoint.activated ? "activated" : "waiting");
        return string.Join(" | ", parts) + Environment.NewLine + second;
    }
}
