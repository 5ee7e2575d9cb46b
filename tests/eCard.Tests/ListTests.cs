/*
 * Checks the list that appears once more than one card is stored: its rows and their order,
 * opening a chosen card, pull-to-refresh over every card, and removal by context action. Between
 * adds the tests choose "Add new license" again, since an add leaves the new card's page on
 * screen.
 */
using System.Linq;
using eCard.ViewModels;
using Xunit;
using static eCard.Tests.Started;
using static Phone.Phone;

namespace eCard.Tests
{
	public class ListTests
	{
		[Fact]
		public void The_list_shows_all_cards_by_subject_with_status_and_expiry_and_opens_the_chosen_one()
		{
			Reset();
			Add("rW4it1ngReq1");
			Choose("Add new license");
			Add("aSusp9Zx8Cv7");
			Choose("Add new license");
			Add("aA1b2C3d4E5f");

			var screen = Screen();
			Assert.StartsWith("== All licenses ==", screen);
			Assert.Contains("- Anna Berg (10012345) / Athlete / General / Active / Your license expires in ", screen);
			Assert.Contains("- Gil Hart (10040001) / Athlete / Professional / Suspended\n", screen);
			// A request row has no number in parentheses and shows its acceptance state where a
			// licence shows its status.
			Assert.Contains("- Lena Moser / Athlete / General / Waiting for acceptance by the JALVATRA\n", screen);
			// Rows are ordered by subject: Anna, then Gil, then Lena.
			Assert.True(screen.IndexOf("Anna") < screen.IndexOf("Gil") && screen.IndexOf("Gil") < screen.IndexOf("Lena"));

			Choose("Gil Hart");
			Assert.Contains("Suspended until", Screen());
		}

		[Fact]
		public void Pull_to_refresh_checks_every_card_and_an_approved_request_becomes_its_licence()
		{
			Reset();
			Add("rD0neReq0002");
			Choose("Add new license");
			Add("aA1b2C3d4E5f");

			// Answers that cannot be read, for a licence and for the licence of an approved request,
			// leave both cards as they are and end the refresh.
			Edit("licenses.A1b2C3d4E5f.expiresOn", "unknown");
			Edit("licenses.Appr0v3dL1c.expiresOn", "unknown");
			PullToRefresh();
			// The refresh must still end and clear IsRefreshing although both answers failed.
			Assert.False(((LicensesViewModel)ShownPage.BindingContext).IsRefreshing);
			Assert.NotNull(Database.GetRequest("rD0neReq0002"));
			// Readable dates are restored so the next refresh can succeed.
			Edit("licenses.A1b2C3d4E5f.expiresOn", "2027-01-31T00:00:00Z");
			Edit("licenses.Appr0v3dL1c.expiresOn", "2027-12-31T00:00:00Z");

			Edit("licenses.A1b2C3d4E5f.status", "Retired");
			PullToRefresh();

			var screen = Screen();
			Assert.Contains("- Anna Berg (10012345) / Athlete / General / Retired", screen);
			Assert.Contains("- Kai Lorenz (10060001) / Athlete / General / Active", screen);
			Assert.Null(Database.GetRequest("rD0neReq0002"));
			Assert.NotEmpty(Database.GetLicense("aAppr0v3dL1c").ProfileImageData);
		}

		[Fact]
		public void Remove_from_the_list_asks_first_and_with_one_card_left_shows_its_detail()
		{
			Reset();
			Add("rW4it1ngReq1");
			Choose("Add new license");
			Add("aA1b2C3d4E5f");
			DeclineNextAlert = true;
			// DeclineNextAlert makes this first removal change nothing; the second leaves only the
			// request, whose detail page then replaces the list.
			ContextAction("Anna Berg", "Remove");
			Assert.Equal(2, Database.TotalItemsCount());

			ContextAction("Anna Berg", "Remove");
			Assert.Equal(1, Database.TotalItemsCount());
			Assert.StartsWith("== My license request ==", Screen());
		}
	}
}
