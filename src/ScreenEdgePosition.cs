/// <summary>
/// Eight edges and corners numbered 0 to 7; None is set apart at 999.
/// </summary>
public enum ScreenEdgePosition {
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
    Top,
    Bottom,
    Left,
    Right,
    None = 999
};
