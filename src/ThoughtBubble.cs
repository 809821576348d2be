/*
 * A bubble showing a character image that follows a pivot in the world and destroys itself ten
 * seconds after it wakes. A static timestamp set on each spawn lets callers check whether any
 * bubble appeared in the last second.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThoughtBubble : MonoBehaviour
{
    private static float _lastSpawnTime = 0;
    public static bool wasSpawnedRecently
    {
        get
        {
            return Time.time - _lastSpawnTime <= 1f;
        }
    }

    public Transform pivotPoint;
    public Image bubbleImage1;
    public Image bubbleImage2;
    public Image bubbleImage3;
    public Image characterImage;

    public bool flip;

    void Awake()
    {
        _lastSpawnTime = Time.time;
        Destroy(gameObject, 10f);
    }

    void LateUpdate()
    {
        if (pivotPoint != null)
        {
            float dir = flip ? 1f : -1f;
            transform.position = pivotPoint.position - (Vector3.forward * 8f);
            // When flip is false the bubble is mirrored on X, and its size follows the
            // orthographic size.
            transform.localScale = new Vector3(dir, 1f, 1f) * Camera.main.orthographicSize * 0.0008f;
        }
    }

    public void SetColor(Color col)
    {
        bubbleImage1.color = col;
        bubbleImage2.color = col;
        bubbleImage3.color = col;
    }

    public void SetImage(Sprite sprite)
    {
        characterImage.sprite = sprite;
    }
}
