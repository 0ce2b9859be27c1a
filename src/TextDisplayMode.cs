/// <summary>
/// Read by TextUtils.ApplyDisplayMode: Normal leaves text unchanged, the other two change its case.
/// </summary>
public enum TextDisplayMode {
    Normal,
    ForceUpper,
    ForceLower,
}
