
/// <summary>
/// Object state holding one change-tracked boolean named wasPointVisited.
/// </summary>
public class PointOfInterestState : IObjectState
{
    public ValueChangeTracker<bool> wasPointVisited;
}
