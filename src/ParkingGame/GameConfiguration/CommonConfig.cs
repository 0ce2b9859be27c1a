using System.Collections.Generic;

namespace ParkingGame.GameConfiguration {
	public class CommonConfig {
		public string SceneryName {get; set;}
		public VehicleType VehicleType {get; set;}
		public Dictionary<string, string> CustomParameters {get; set;}
		public Dictionary<string, object> CustomViewParameters {get; set;}

		/// <summary>
		/// No vehicle is named until one is set: -1 is not a VehicleType member.
		/// </summary>
		public CommonConfig() {
			VehicleType = (VehicleType)(-1);
		}
	}
}
