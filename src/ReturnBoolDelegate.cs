/// <summary>
/// A callback that answers with a bool. MessageScreen destroys itself after a button press only
/// when its callback returns true.
/// </summary>
public delegate bool ReturnBoolDelegate();
