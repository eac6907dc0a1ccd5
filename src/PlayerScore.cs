/*
 * Keeps the best score in PlayerPrefs under one key. Update writes only when the new score is
 * strictly higher and reports whether it did, and Get returns 0 if no score is stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerScore : MonoBehaviour {

    private const string PREFS_KEY = "tiltwave_high_score";

    public static bool Update(int newScore) {
        int curr = Get();
        if (newScore > curr) {
            PlayerPrefs.SetInt(PREFS_KEY, newScore);
            return true;
        }
        return false;
    }

    public static int Get() {
        return PlayerPrefs.GetInt(PREFS_KEY, 0);
    }

}
