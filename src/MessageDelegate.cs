/// <summary>
/// A parameterless notification: script start and completion, camera updates, level loads and the
/// like.
/// </summary>
public delegate void MessageDelegate();
