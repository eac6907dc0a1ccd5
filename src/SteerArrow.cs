/*
 * An on-screen steering button. While pressed, it writes axisValue into
 * AndroidInputManager.horizontalAxis, which Player reads every physics step, and its opacity
 * rises.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SteerArrow : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public float opacity = 0.7f;
    public float pressedOpacity = 1.0f;
    public float axisValue;

    // Use this for initialization
    void Start () {
        GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, opacity);
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
        AndroidInputManager.horizontalAxis = axisValue;
        GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, pressedOpacity);
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
        // Release writes 0 even if another arrow has set the axis since.
        AndroidInputManager.horizontalAxis = 0;
        GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, opacity);
    }
}
