/*
 * Checks the request detail page: its progress rows, refresh after the API changes the request,
 * and removal after confirmation.
 */
using System.Linq;
using Xunit;
using static eCard.Tests.Started;
using static Phone.Phone;

namespace eCard.Tests
{
	public class RequestTests
	{
		[Fact]
		public void The_request_detail_shows_its_progress_and_refresh_turns_an_approved_request_into_its_licence()
		{
			Reset();
			Add("rW4it1ngReq1");
			Assert.Contains("Lena Moser\nAthlete\nGeneral\nProgress\nAccepted by your federation: Yes\nAccepted by the JALVATRA: No\nPaid: No\n", Screen());
			Assert.True(Database.CheckIfRequestOrLicenseExists("rW4it1ngReq1"));

			Edit("requests.W4it1ngReq1.isAcceptedByJALVATRA", true);
			Toolbar("Refresh information");
			Assert.Contains("Accepted by the JALVATRA: Yes\nPaid: No\n", Screen());

			// Once the request names a licence token, refresh replaces the stored request by that
			// licence, stored under "a" plus the token.
			Edit("requests.W4it1ngReq1.useLicenseToken", "Appr0v3dL1c");
			Toolbar("Refresh information");
			Assert.Contains("Kai Lorenz\n", Screen());
			Assert.Null(Database.GetRequest("rW4it1ngReq1"));
			Assert.NotNull(Database.GetLicense("aAppr0v3dL1c"));
		}

		[Fact]
		public void Removing_the_request_asks_first_then_opens_the_add_page()
		{
			Reset();
			Add("rW4it1ngReq1");
			// DeclineNextAlert cancels the first removal, so the request must remain.
			DeclineNextAlert = true;
			Toolbar("Remove license request");
			Assert.NotNull(Database.GetRequest("rW4it1ngReq1"));

			Toolbar("Remove license request");
			Assert.Equal(0, Database.TotalItemsCount());
			// With the store empty the add page follows.
			Assert.StartsWith("== Add new license ==", Screen());
		}
	}
}
