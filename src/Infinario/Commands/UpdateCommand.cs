/*
 * Builds the request payload for updating a customer's properties: the update endpoint name, plus
 * ids, project token and properties under data. Null properties become an empty dictionary, while
 * ids pass through as given under the key "ids", not the "customer_ids" used for tracking.
 */
using System.Collections.Generic;

namespace Infinario.Commands
{
	internal class UpdateCommand : Command
	{
		private Dictionary<string, object> properties;
		private string projectToken;
		private Dictionary<string, object> ids;

		public UpdateCommand(
			Dictionary<string, object> properties, 
			string projectToken,
			Dictionary<string, object> ids)
		{
			this.properties = properties;
			this.projectToken = projectToken;
			this.ids = ids;
		}

		public object Execute()
		{
			var result = new Dictionary<string, object>
			{
				{ "name", Constants.ENDPOINT_UPDATE },
				{
					"data", new Dictionary<string, object>
					{
						{ "ids", ids },
						{ "project_id", this.projectToken },
						{ "properties", this.properties == null ? new Dictionary<string, object>() : this.properties },
					}
				}
			};

			return result;
		}
	}
}
