/*
 * Checks the flyout menu: choosing an entry closes an open drawer and shows its page, and the
 * About page text with no cards stored.
 */
using Xamarin.Forms;
using Xunit;
using static eCard.Tests.Started;
using static Phone.Phone;

namespace eCard.Tests
{
	public class MenuTests
	{
		[Fact]
		public void Choosing_a_menu_entry_closes_the_drawer_and_opens_its_page()
		{
			Reset();
			Add("aA1b2C3d4E5f");
			Choose("Add new license");
			var root = (FlyoutPage)Application.Current.MainPage;
			// Opens the drawer so the next choice can be seen closing it.
			Run(() => root.IsPresented = true);

			Choose("My license");

			Assert.False(root.IsPresented);
			Assert.Contains("Anna Berg", Screen());
		}

		[Fact]
		public void About_shows_the_app_its_version_and_the_newest_version_for_its_platform()
		{
			Reset();
			Choose("About");
			Assert.Equal("== About ==\neCard\nVersion 1.0.0\nNewest version: 1.4.0\n[menu: Add new license | About]\n", Screen());
		}
	}
}
