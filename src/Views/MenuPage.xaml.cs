/*
 * A side-menu page that turns list selections into navigation. Both constructors take the view
 * model from the default service container and subscribe to selection. When a root page is
 * supplied, a selection first sets that page's IsPresented to false, then navigates by the item's
 * page key.
 */
namespace eCard.Views
{
	using System;
	using CommunityToolkit.Mvvm.DependencyInjection;
	using Services;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	using ViewModels;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuPage : ContentPage
	{
		private readonly RootPage rootPage;

		public MenuPage()
		{
			this.InitializeComponent();

			this.BindingContext = Ioc.Default.GetRequiredService<MenuPageViewModel>();
			this.ListViewMenuItems.ItemSelected += this.ListView_ItemSelected;
			// With no root page, selections navigate without touching IsPresented.
			this.rootPage = null;
		}

		public MenuPage(RootPage rootPage)
		{
			this.InitializeComponent();

			this.BindingContext = Ioc.Default.GetRequiredService<MenuPageViewModel>();
			this.ListViewMenuItems.ItemSelected += this.ListView_ItemSelected;
			this.rootPage = rootPage;
		}

		private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (!(e.SelectedItem is MenuPageViewModel.MenuItem item))
				return;

			if (this.rootPage != null)
				this.rootPage.IsPresented = false;

			// Clearing the selection lets the same item be chosen again; the null-selection event
			// this raises stops at the type check.
			this.ListViewMenuItems.SelectedItem = null;
			await Ioc.Default.GetRequiredService<NavigationService>().GoTo(item.PageKey);
		}
	}
}
