using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace eCard.Models.PushNotification
{
	/// <summary>
	/// The constructor creates empty Tags and Templates so they serialise as empty values rather
	/// than null.
	/// </summary>
	public class DeviceInstallation
	{
		public DeviceInstallation()
		{
			Tags = new List<string>();
			Templates = new Dictionary<string, PushTemplate>();
		}

		/// <summary>
		/// A unique identifier for a specific installation. If channelUri is a
		/// notification channel, then installationId should be a device- and 
		/// application-specific identifier.
		/// </summary>
		[JsonProperty(PropertyName = "installationId")]
		public string InstallationId { get; set; }

		/// <summary>
		/// Platform. [wns, mpns, apns, gcm]
		/// </summary>
		[JsonProperty(PropertyName = "platform")]
		public string Platform { get; set; }
		
		/// <summary>
		/// Wns Uri, Apn token, or Gcm registration id
		/// </summary>
		[JsonProperty(PropertyName = "pushChannel")]
		public string PushChannel { get; set; }

		/// <summary>
		/// Built from the NotificationTag of each stored license and request.
		/// </summary>
		[JsonProperty(PropertyName = "tags")]
		public List<string> Tags { get; set; }

		[JsonProperty(PropertyName = "templates")]
		public Dictionary<string, PushTemplate> Templates { get; set; }
	}
}
