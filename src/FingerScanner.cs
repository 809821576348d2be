/*
 * Fills a bar while the pointer is held on this element and drains it after release. Holding adds
 * 2 per frame until the counter reaches 100, about 50 frames; release removes 1 per frame. While
 * the counter is at 100 and the finger is still down, each frame empties the bar visual and calls
 * the storyboard's completion.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class FingerScanner : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public static bool isComplete = false;


    public StoryBoardManager storyBoard;
    public RectTransform fillObject;
    private bool fingerPressed;
    private int fingerCounter;


    void Update () {
        if (fingerPressed){
            if (fingerCounter >= 100){
                fillObject.anchorMax = new Vector2 (1, 0);
                storyBoard.FingerScanComplete ();

            }
            else {
                fingerCounter += 2;
                fillObject.anchorMax = new Vector2 (1, fingerCounter / 100f);
            }
        }
        else if (fingerCounter > 0){
            fingerCounter -- ;
            fillObject.anchorMax = new Vector2 (1, fingerCounter / 100f);
        }
    }

    public void OnPointerDown (PointerEventData eventData){
        fingerPressed = true;
    }

    public void OnPointerUp (PointerEventData eventData){
        fingerPressed = false;
    }


    public static void CompleteScan () {
        isComplete = true;
    }

}
