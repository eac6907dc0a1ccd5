/*
 * A hold button. It sets AndroidInputManager.tiltButton true on press and false on release, and
 * Player reads this each physics step to enter or leave tilt mode. Its opacity shows the pressed
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TiltButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public float opacity = 0.7f;
    public float pressedOpacity = 1.0f;

    // Use this for initialization
    void Start () {
        GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, opacity);
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
        AndroidInputManager.tiltButton = true;
        GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, pressedOpacity);
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
        AndroidInputManager.tiltButton = false;
        GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, opacity);
    }
}
