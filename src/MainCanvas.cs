/*
 * Singleton canvas that hosts UI created at runtime; InstantiateUI clones a prefab and parents the
 * clone under this canvas. Awake stores the instance in the static field and moves the canvas far
 * from the world origin.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class MainCanvas : SingletonBehaviour
{
    private static MainCanvas _main = null;
    public static MainCanvas main
    {
        get { return SingletonBehaviour.getMain<MainCanvas>(ref _main, GlobalValueManager.main.defaultMainCanvas); }
    }

    void Awake() {
        // Stores the instance here, so a canvas already placed in the scene becomes the one held
        // in the static field.
        _main = this;
        transform.position = new Vector3(10000f, 10000f,0f);
    }
    public static void Create()
    {
        // Reading main forces the instance to exist; the assignment stores what the accessor
        // returned.
        _main = main;
    }

    public Vector2 screenSize {
        // Returns the scaler's reference resolution, not the actual screen pixels; needs a
        // CanvasScaler on this object.
        get { return GetComponent<CanvasScaler>().referenceResolution; }
    }

    public Object InstantiateUI(Object prefab, Vector3 pos, Quaternion rot)
    {
        Object ret = null;
        if (prefab == null)
            return null;

        if (prefab is GameObject) {
            // Passing false to SetParent keeps the clone's local values, so pos and rot end up
            // relative to the canvas.
            ret = GameObject.Instantiate(prefab, pos, rot);
            (ret as GameObject).transform.SetParent(transform, false);
        } else if (typeof(Component).IsAssignableFrom(prefab.GetType())) {
            ret = GameObject.Instantiate(prefab, pos, rot);
            (ret as Component).transform.SetParent(transform, false);
        } else {
            // Anything else, such as an asset that is neither a GameObject nor a component, is
            // cloned without a parent.
            ret = GameObject.Instantiate(prefab, pos, rot);
        }

        return ret;
    }
    public Object InstantiateUI(Object prefab)
    {
        Object ret = null;
        if (prefab == null)
            return null;

        if (prefab is GameObject) {
            ret = GameObject.Instantiate(prefab);
            (ret as GameObject).transform.SetParent(transform, false);
        } else if (typeof(Component).IsAssignableFrom(prefab.GetType())) {
            ret = GameObject.Instantiate(prefab);
            (ret as Component).transform.SetParent(transform, false);
        } else {
            ret = GameObject.Instantiate(prefab);
        }

        return ret;
    }
}
