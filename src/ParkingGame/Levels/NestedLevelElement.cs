namespace ParkingGame.Levels
{
    /// <summary>
    /// A level element that belongs to the scenery rather than to a level: it is registered in the
    /// manager's scenery list and is placed and cleared by SceneryDataManager.
    /// </summary>
    public class NestedLevelElement : LevelElement
    {
        protected override void Awake()
        {
            base.Awake();
            LevelElementManager.Instance.RemoveClient((LevelElement)this);
            LevelElementManager.Instance.RegisterClient(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            LevelElementManager.Instance.RemoveClient(this);
        }
    }
}
