/*
 * Builds the request payload for a tracked event. The payload is a dictionary with the track
 * endpoint name and a data dictionary of customer ids, project token, event type, properties and
 * timestamp. Null properties become an empty dictionary.
 */
using System.Collections.Generic;

namespace Infinario.Commands
{
	internal class TrackCommand : Command
	{
		private string eventType;
		private Dictionary<string, object> properties;
		private double timestamp;
		private Dictionary<string, object> ids;
		private string projectToken;

		public TrackCommand(
			string eventType,
			Dictionary<string, object> properties, 
			double timestamp,
			string projectToken,
			Dictionary<string, object> ids)
		{
			this.eventType = eventType;
			this.properties = properties;
			
			// A timestamp that Utils.IsDoubleDefined rejects is replaced with the current time at
			// construction, not at execution.
			this.timestamp = Utils.IsDoubleDefined(timestamp) ? timestamp : Utils.GetCurrentTimestamp();
			this.ids = ids;
			this.projectToken = projectToken;
		}

		public object Execute()
		{
			var result = new Dictionary<string, object>
			{
				{ "name", Constants.ENDPOINT_TRACK },
				{
					"data", new Dictionary<string, object>
					{
						{ "customer_ids", ids },
						{ "project_id", this.projectToken },
						{ "type", this.eventType },
						{ "properties", this.properties == null ? new Dictionary<string, object>() : this.properties },
						{ "timestamp", this.timestamp }
					}
				}
			};

			return result;
		}
	}
}
