using System;
using System.Linq;
using Xamarin.Essentials;
using Xunit;
using static eCard.Tests.Started;
using static Phone.Phone;

namespace eCard.Tests
{
	public class CardTests
	{
		[Fact]
		public void A_typed_licence_token_is_checked_stored_with_its_photo_and_shown()
		{
			Reset();
			Add("aA1b2C3d4E5f");

			var license = Database.GetLicense("aA1b2C3d4E5f");
			Assert.Equal("Anna Berg", license.Subject);
			Assert.NotEmpty(license.ProfileImageData);
			// The typed token, with its "a" prefix, is the stored id, and the screen lists two
			// images before the subject's name.
			Assert.Contains("[image PNG 4x5]\n[image BMP 300x130]\nAnna Berg\n", Screen());
		}

		[Fact]
		public void A_request_token_from_a_link_is_stored_and_its_request_shown()
		{
			Reset();
			// A token that comes by link is sent as a "NewTokenViaUrlReceived" message instead of
			// being typed and submitted.
			Run(() => Xamarin.Forms.MessagingCenter.Send("Phone", "NewTokenViaUrlReceived", "rW4it1ngReq1"));

			Assert.Equal("Lena Moser", Database.GetRequest("rW4it1ngReq1").Subject);
			Assert.StartsWith("== My license request ==", Screen());
		}

		[Fact]
		public void A_malformed_or_unknown_token_or_no_network_gives_a_message_and_stores_nothing()
		{
			Reset();
			// "x" is neither the licence nor the request prefix, so this fails the format check,
			// while the next token is well formed but unknown to the API. Both report on the
			// screen rather than as alerts, which is why Alerts.Single below sees only the offline
			// message.
			Add("xA1b2C3d4E5f");
			Assert.Contains("This token is not valid.", Screen());
			Add("aUnknownTok1");
			Assert.Contains("This token is not valid.", Screen());
			Connectivity.NetworkAccess = NetworkAccess.None;
			Add("aA1b2C3d4E5f");
			Assert.Equal("No internet connection: To add a license you must be connected to the internet.", Alerts.Single());
			Assert.Equal(0, Database.TotalItemsCount());
		}

		[Theory]
		[InlineData("aA1b2C3d4E5f", "Your license expires in ", "[Renew your license now]", "Date of birth\nApril 12, 1998\nAge group\nAdult\nLicense expires on\nJanuary 31, 2027\nMy partner\nName\nJonas Berg")]
		[InlineData("aAdj2026xYz1", "Status\nActive\nAJS rated\nYes\nDisciplines\nLatin, Standard\nLicense fee due on\nJune 30, 2027\nEducation expires on\nJune 30, 2030\nMy federation")]
		[InlineData("aChair7Qw3Rt", "License\nGeneral Chairperson\nGrade\nInternational\nStatus")]
		[InlineData("aSusp9Zx8Cv7", "Suspended until\nFebruary 28, 2027")]
		[InlineData("aRet1r3dKl0p", "Your education has expired.\n[Register to a congress now]", "Retired since\nDecember 31, 2025")]
		public void The_detail_page_shows_the_rows_of_the_licence_type(string token, params string[] rows)
		{
			Reset();
			Add(token);

			var screen = Screen();
			foreach (var row in rows)
				Assert.Contains(row, screen);
			Assert.Contains("My federation\nDance Federation of Examplia\nAdministrator\nMira Hall\n[Contact my federation]", screen);
			// The partner section must appear exactly when one of the expected rows names it, so
			// types without that row are checked for its absence.
			Assert.Equal(rows.Any(r => r.Contains("My partner")), screen.Contains("My partner"));
		}

		[Fact]
		public void Dates_stored_in_UTC_are_shown_in_local_time()
		{
			try
			{
				// Dates are stored as UTC midnights, so under New York winter time (UTC-5)
				// 2027-01-31T00:00Z becomes January 30 at 19:00 and each shown date moves back one
				// day; ClearCachedData makes TimeZoneInfo.Local read the new TZ.
				Environment.SetEnvironmentVariable("TZ", "America/New_York");
				TimeZoneInfo.ClearCachedData();
				Reset();
				Add("aA1b2C3d4E5f");
				Assert.Contains("Date of birth\nApril 11, 1998", Screen());
				Assert.Contains("License expires on\nJanuary 30, 2027", Screen());
				Toolbar("Refresh information");
				Assert.Contains("License expires on\nJanuary 30, 2027", Screen());
			}
			finally
			{
				// Restores the UTC zone that Started sets, which the other tests' expected dates
				// depend on.
				Environment.SetEnvironmentVariable("TZ", "UTC");
				TimeZoneInfo.ClearCachedData();
			}
		}

		[Fact]
		public void The_renewal_link_opens_the_renewal_address()
		{
			Reset();
			Add("aA1b2C3d4E5f");
			Uri opened = null;
			Launcher.Opened += (sender, uri) => opened = uri;
			Click("Renew your license now");
			// The renewal address carries the token without its "a" prefix.
			Assert.Equal("https://federation.example/renew/A1b2C3d4E5f", opened.ToString());
		}

		[Fact]
		public void Refresh_shows_the_checked_licence_warns_when_it_is_no_longer_valid_and_alerts_offline()
		{
			Reset();
			Add("aA1b2C3d4E5f");
			Edit("licenses.A1b2C3d4E5f.status", "Suspended");
			Toolbar("Refresh information");
			Assert.Contains("Status\nSuspended", Screen());
			Assert.Equal("Suspended", Database.GetLicense("aA1b2C3d4E5f").Status);

			// An answer that cannot be read gives the same warning.
			Edit("licenses.A1b2C3d4E5f.expiresOn", "unknown");
			Toolbar("Refresh information");
			// Single shows that the earlier successful refresh raised no alert.
			Assert.Equal("Warning: This license seems not to be valid anymore.", Alerts.Single());

			// Removing the licence from the API's data gives the same warning, making two in all.
			Edit("licenses.A1b2C3d4E5f", null);
			Toolbar("Refresh information");
			Assert.Equal("Warning: This license seems not to be valid anymore.", Alerts.Last());
			Assert.Equal(2, Alerts.Count);

			Connectivity.NetworkAccess = NetworkAccess.None;
			Toolbar("Refresh information");
			Assert.StartsWith("No internet connection:", Alerts.Last());
		}

		[Fact]
		public void Remove_from_the_detail_page_asks_first_then_shows_what_the_remaining_cards_call_for()
		{
			Reset();
			Add("aA1b2C3d4E5f");
			// DeclineNextAlert answers the next confirmation with no, so this first removal must
			// leave the licence stored.
			DeclineNextAlert = true;
			Toolbar("Remove license");
			Assert.NotNull(Database.GetLicense("aA1b2C3d4E5f"));

			Toolbar("Remove license");
			Assert.StartsWith("Information: This action will only remove your license from this device.", Alerts.Last());
			Assert.Null(Database.GetLicense("aA1b2C3d4E5f"));
			Assert.StartsWith("== Add new license ==", Screen());
		}
	}
}
