/*
 * A sign trigger that forwards an enter event to its sign's end-line handler.
 */
namespace ParkingGame.Traffic_v2
{
    public class SignEndLineTrigger : SignTrigger
    {
        protected override void OnEnter()
        {
            _sign.OnEndLineEnter();
        }
    }
}
