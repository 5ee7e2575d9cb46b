/*
 * Checks single rules directly, without pages: token parsing, push message text, change relaying
 * after Clear, and recovery from a malformed stored installation id.
 */
using eCard.Abstractions;
using eCard.Helpers;
using eCard.Models;
using eCard.Models.PushNotification;
using eCard.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace eCard.Tests
{
	public class RuleTests
	{
		[Fact]
		public void A_token_is_valid_only_as_twelve_characters_after_a_licence_or_request_prefix()
		{
			var license = new TokenQuery("aA1b2C3d4E5f");
			Assert.True(license.IsValid && !license.IsRequest);
			// Token drops the one-letter prefix; a "b" prefix, eleven characters after the prefix
			// and null are all rejected.
			Assert.Equal("A1b2C3d4E5f", license.Token);
			Assert.True(new TokenQuery("rW4it1ngReq1").IsRequest);
			Assert.False(new TokenQuery("bA1b2C3d4E5f").IsValid);
			Assert.False(new TokenQuery("aA1b2C3d4E5").IsValid);
			Assert.False(new TokenQuery(null).IsValid);
		}

		[Fact]
		public void A_push_message_reads_its_template_and_parameters()
		{
			var message = new Message { Tag = "User_1", MessageId = MessageTemplate.ChangedLicenseExpireDate, MessageParameters = new object[] { "old", "2027-12-31" } };
			// The ChangedLicenseExpireDate template uses the second parameter, the new date.
			Assert.Equal("Your license now expires on 2027-12-31.", message.ToString());
			// Pins the number because pushes may carry MessageId as a number.
			Assert.Equal(8, (int)MessageTemplate.LicenseRequestWasAcceptedByNMB);
		}

		[Fact]
		public void Cleared_items_no_longer_raise_changes_through_the_collection()
		{
			var item = new LicenseListItemViewModel(new License { Id = "aA1b2C3d4E5f" });
			var items = new TrulyObservableCollection<LicenseListItemViewModel> { item };
			items.Clear();
			var changes = 0;
			// Subscribed after Clear, so only a change relayed from the removed item could count.
			items.CollectionChanged += (sender, e) => changes++;
			item.Update(new License { Id = "aA1b2C3d4E5f" });
			Assert.Equal(0, changes);
		}

		[Fact]
		public void A_malformed_stored_installation_id_is_replaced_by_a_new_one_that_lasts()
		{
			// Reading Database runs Started's static constructor, so the app and its services are
			// up before DependencyService is used.
			_ = Started.Database;
			DependencyService.Get<IApplicationStorage>().WriteSetting("MobileServices.Installation.config", "{not json");
			var id = new ApiConnector().InstallationId;
			Assert.Matches("^[0-9a-f-]{36}$", id);
			Assert.Equal(id, new ApiConnector().InstallationId);
		}
	}
}
