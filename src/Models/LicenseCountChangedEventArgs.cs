/*
 * Event data carrying the numbers of stored licenses and requests, counted right after a change.
 */
using System;

namespace eCard.Models
{
	public class LicenseCountChangedEventArgs : EventArgs
	{
		public int LicenseCount { get; set; }
		public int RequestCount { get; set; }
	}
}
