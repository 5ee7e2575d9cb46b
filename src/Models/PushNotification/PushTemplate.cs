/*
 * JSON shape of one push template, made of a body string and tags. The tag list starts empty
 * rather than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace eCard.Models.PushNotification
{
	public class PushTemplate
	{
		public PushTemplate()
		{
			Tags = new List<string>();
		}

		[JsonProperty(PropertyName = "body")]
		public string Body { get;set; }

		[JsonProperty(PropertyName = "tags")]
		public List<string> Tags { get; set; }
	}
}
