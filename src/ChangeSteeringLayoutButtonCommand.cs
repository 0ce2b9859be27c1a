/// <summary>
/// Button command that, after the base press handling, steps a steering layout control to its next
/// or previous state, depending on the direction set in the inspector.
/// </summary>
public class ChangeSteeringLayoutButtonCommand : ButtonCommand 
{
	public enum ChangeDirection
	{
		Increase, Decrease
	}

    public EnablingStateControll steeringControll;
    public ChangeDirection direction;

	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);

        switch (direction)
        {
            case ChangeDirection.Increase:
                steeringControll.IncreaseState();
				break;

            case ChangeDirection.Decrease:
                steeringControll.DecreaseState();
                break;
        }
	}
}
