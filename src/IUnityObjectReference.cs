/// <summary>
/// Maps Unity objects to int ids, so that soft-serialized JSON can refer to them. An object keeps
/// its id once added; null is -1 and an unknown id gives null.
/// </summary>
public interface IUnityObjectReference
{
	UnityEngine.Object GetObjectReference(int id);
	int AddObjectReference(UnityEngine.Object obj);
}
