/*
 * JSON payload pairing an installation ID with a tag list. Tags is not initialised and stays null
 * until it is set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace eCard.Models.PushNotification
{
	public class TagUpdate
	{
		[JsonProperty(PropertyName = "installationId")]
		public string InstallationId { get; set; }

		[JsonProperty(PropertyName = "tags")]
		public List<string> Tags { get; set; }
	}
}
