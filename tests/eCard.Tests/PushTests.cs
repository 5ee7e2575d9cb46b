/*
 * Checks push handling against the API replacement: the installation registered under the app's
 * InstallationId with tags from the stored cards, re-registration when the network returns after
 * an offline change, and received pushes that refresh the cards under their tag and raise an
 * alert.
 */
using System.Linq;
using eCard.Helpers;
using eCard.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static eCard.Tests.Started;
using static Phone.Phone;

namespace eCard.Tests
{
	public class PushTests
	{
		static string[] RegisteredTags()
		{
			// Looks up this app's installation in the API replacement, checks its gcm platform and
			// channel, and returns its tags in order.
			var installation = EcardApi.Program.Installations[new ApiConnector().InstallationId];
			Assert.Equal("gcm", (string)installation["platform"]);
			Assert.StartsWith("gcm-", (string)installation["pushChannel"]);
			return installation["tags"].AsArray().Select(t => (string)t).ToArray();
		}

		[Fact]
		public void The_installation_is_registered_with_the_tags_of_the_stored_cards_and_again_when_the_network_returns()
		{
			Reset();
			Add("rW4it1ngReq1");
			Choose("Add new license");
			Add("aA1b2C3d4E5f");
			Assert.Equal(new[] { "User_1001", "Request_7001" }, RegisteredTags());

			Connectivity.NetworkAccess = NetworkAccess.None;
			ContextAction("Anna Berg", "Remove");
			// Offline, removing a card leaves the registered tags unchanged and sets
			// requiresPushUpdate in the application properties.
			Assert.Equal(new[] { "User_1001", "Request_7001" }, RegisteredTags());
			Assert.True((bool)Application.Current.Properties["requiresPushUpdate"]);

			// The switch back to Internet raises ConnectivityChanged, after which only the
			// request's tag is registered and the flag is cleared.
			Run(() => Connectivity.NetworkAccess = NetworkAccess.Internet);
			Assert.Equal(new[] { "Request_7001" }, RegisteredTags());
			Assert.False((bool)Application.Current.Properties["requiresPushUpdate"]);
		}

		static void Push(string message) => Run(() => MessagingCenter.Send("Phone", "PushNotificationReceived", message));

		[Fact]
		public void A_push_refreshes_the_cards_under_its_tag_and_tells_the_user_and_other_tags_are_ignored()
		{
			Reset();
			Add("rW4it1ngReq1");
			Choose("Add new license");
			Add("aA1b2C3d4E5f");
			Choose("Add new license");
			Add("aJ0n4sB3rg01");
			Edit("licenses.J0n4sB3rg01.status", "Suspended");
			Edit("requests.W4it1ngReq1.isPaid", true);
			// An answer that cannot be read leaves that licence as it is; a detail page that found
			// no licence stays open.
			Edit("licenses.A1b2C3d4E5f.expiresOn", "unknown");
			Run(() => ShownPage.Navigation.PushAsync(new LicenseDetailPage("aUnknownTok1")));

			// MessageId may be a number, here 5, or a template name as in the next push; only the
			// readable licence under User_1001 changes, giving one alert.
			Push("{\"Tag\":\"User_1001\",\"MessageId\":5,\"MessageParameters\":[\"Active\",\"Suspended\"]}");
			Assert.Equal("eCard: Your license status changed from Active to Suspended.", Alerts.Single());
			Assert.Equal("Suspended", Database.GetLicense("aJ0n4sB3rg01").Status);
			Assert.NotEmpty(Database.GetLicense("aJ0n4sB3rg01").ProfileImageData);

			Push("{\"Tag\":\"Request_7001\",\"MessageId\":\"LicenseRequestWasPaid\",\"MessageParameters\":[]}");
			Assert.Equal("eCard: Your JALVATRA ID-Card was paid.", Alerts.Last());
			Assert.True(Database.GetRequest("rW4it1ngReq1").IsPaid);

			Push("{\"Tag\":\"Request_9999\",\"MessageId\":12}");
			Push("{\"Tag\":\"Other_1\",\"MessageId\":12}");
			// Pushes whose tag matches no stored card raise no alert.
			Assert.Equal(2, Alerts.Count);

			Toolbar("Refresh information");
			// The page opened for the unknown token still finds no licence, and its Remove leaves
			// the store unchanged.
			Assert.Equal("Warning: This license seems not to be valid anymore.", Alerts.Last());
			Toolbar("Remove license");
			Assert.Equal(3, Database.TotalItemsCount());
		}
	}
}
