/*
 * After base handling, asks StoreManager to open the offer wall named by the selected variant's
 * enum member name.
 */
using IAP;

public class OpenOfferWall : ButtonCommand
{
    public enum OfferWallVariant
    {
        DEFAULT_WALL
    };

    public OfferWallVariant offerWallVariant;

    protected override void HandlePressed(Button button)
    {
        base.HandlePressed(button);
        StoreManager.Instance.OpenOfferWall(offerWallVariant.ToString());
    }
}
