using System;
using eCard.Models;
using eCard.Services;
using CommunityToolkit.Mvvm.DependencyInjection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCard.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewLicensePage : ContentPage
	{
		public NewLicensePage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A token from a link is submitted at once, after the navigation that shows this page, so
		/// that the page that the submit opens comes last.
		/// </summary>
		public NewLicensePage(string token)
		{
			InitializeComponent();
			TokenEntry.Text = token;
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Submit_Clicked(this, EventArgs.Empty));
		}

		async void Submit_Clicked(object sender, EventArgs e)
		{
			var query = new TokenQuery(TokenEntry.Text);
			if (!query.IsValid)
			{
				MessageLabel.Text = "This token is not valid.";
				return;
			}

			if (Connectivity.NetworkAccess == NetworkAccess.None)
			{
				await DisplayAlert("No internet connection", "To add a license you must be connected to the internet.", "OK");
				return;
			}

			var apiService = Ioc.Default.GetRequiredService<ApiService>();
			var database = Ioc.Default.GetRequiredService<LicenseDatabase>();
			var navigationService = Ioc.Default.GetRequiredService<NavigationService>();

			switch (await apiService.ValidateTokenAsync(query))
			{
				case null:
					MessageLabel.Text = "This token is not valid.";
					return;
				case string message:
					MessageLabel.Text = message;
					return;
				case License license:
					license.ProfileImageData = await apiService.GetProfileImageAsync(query);
					database.AddLicense(license);
					break;
				case Request request:
					database.AddRequest(request);
					break;
			}

			await apiService.UpdatePushNotificationsAsync();

			// The new card is the only one when the total is one.
			if (database.TotalItemsCount() > 1)
				await navigationService.GoTo(NavigationService.LicensesPage);
			else
				await navigationService.GoTo(query.IsRequest ? NavigationService.RequestDetailPage : NavigationService.LicenseDetailPage, query.Id);
		}
	}
}
