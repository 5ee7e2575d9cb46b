/*
 * The latest app version string for each platform, as read from the "version" endpoint. ApiService
 * picks one of them by platform name.
 */
using System;

namespace eCard.Models
{
	public class Version
	{
		public string Android { get; set; }
		public string iOS { get; set; }
		public string UWP { get; set; }
	}
}
