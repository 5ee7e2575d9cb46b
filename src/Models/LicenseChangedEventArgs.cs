/*
 * Event data naming the license or request that changed. When both flags are false, the change was
 * an update.
 */
using System;

namespace eCard.Models
{
	public class LicenseChangedEventArgs : EventArgs
	{
		public string Id { get; set; }
		public bool WasAdded { get; set; } = false;
		public bool WasRemoved { get; set; } = false;

	}
}
