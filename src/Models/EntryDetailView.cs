using System;

namespace eCard.Models
{
	internal static class EntryDetailView
	{
		/// <summary>
		/// The received creation date as a local short date string.
		/// </summary>
		internal static string FormatDateString(DateTime date) => date.ToLocalTime().ToString("d");
	}
}
