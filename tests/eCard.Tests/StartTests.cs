using System.IO;
using System.Linq;
using eCard.Views;
using Xamarin.Forms;
using Xunit;
using static eCard.Tests.Started;
using static Phone.Phone;

namespace eCard.Tests
{
	public class StartTests
	{
		[Fact]
		public void Start_opens_the_page_and_menu_that_the_stored_cards_call_for()
		{
			Reset();
			// Counted before any child process runs, so the check below sees only their
			// registrations.
			var installations = EcardApi.Program.Installations.Count;
			// Data homes that do not exist yet: the phone makes its data folder under them.
			var phone = Path.Combine(Directory.CreateTempSubdirectory().FullName, "home");
			var screen = RunPhone(phone);
			Assert.StartsWith("== Add new license ==", screen);
			Assert.Contains("[menu: Add new license | About]", screen);

			// A token argument adds that card in the child process; the next plain start shows
			// what was stored.
			RunPhone(phone, "aA1b2C3d4E5f");
			screen = RunPhone(phone);
			Assert.Contains("Anna Berg", screen);
			Assert.Contains("[toolbar: Refresh information | Remove license]", screen);
			Assert.Contains("[menu: My license | Add new license | About]", screen);
			// The installation id lasts across the three starts.
			Assert.Equal(installations + 1, EcardApi.Program.Installations.Count);

			RunPhone(phone, "rW4it1ngReq1");
			screen = RunPhone(phone);
			Assert.StartsWith("== All licenses ==", screen);
			Assert.Contains("[menu: My licenses | Add new license | About]", screen);

			var requestOnly = Path.Combine(Directory.CreateTempSubdirectory().FullName, "home");
			// A fresh home holding only a request opens the request's page, with "My license" in
			// the menu.
			Assert.StartsWith("== My license request ==", RunPhone(requestOnly, "rW4it1ngReq1"));
			screen = RunPhone(requestOnly);
			Assert.StartsWith("== My license request ==", screen);
			Assert.Contains("Lena Moser", screen);
			Assert.Contains("[menu: My license | Add new license | About]", screen);
		}

		[Fact]
		public void A_startup_error_shows_only_the_error_page_with_its_message()
		{
			var app = Application.Current;
			try
			{
				Run(() => new App("The card store could not be opened."));
				Assert.IsType<ErrorPage>(Application.Current.MainPage);
				Assert.Equal("==  ==\nThe card store could not be opened.\n", Screen());
			}
			finally
			{
				// Restores the started app so later tests keep using it.
				Application.Current = app;
			}
		}
	}
}
