using UnityEngine;

public class SetCarRealName : MonoBehaviour
{
	public VehicleType vehicle;
	public Label label;

	// Use this for initialization
	private void Start ()
	{
		if (this.label == null)
		{
			this.label = this.GetComponent<Label>();
		}
		
		if( this.label != null)
		{
			// Retrieving vehicle name in vegicle enumerator will not be possible
			string vehicleName = null;
			// A registered alias wins. Otherwise the enum name is shown. Without a Label, nothing
			// is set.
			SetGarageVehicleName.aliases.TryGetValue(this.vehicle, out vehicleName);
			
			if (vehicleName != null)
			{
				this.label.Text = vehicleName;
				return;
			}
			
			this.label.Text = this.vehicle.ToString();
		}
	}
}
