/// <summary>
/// A callback that takes one int id and returns nothing.
/// </summary>
public delegate void StopAnimMasterCoroutine(int id);
