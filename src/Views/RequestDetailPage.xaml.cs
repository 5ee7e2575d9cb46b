/*
 * Shows one licence request and keeps it current. It listens for database changes only while
 * visible, refreshes the request from the API, and turns an approved request into its licence.
 * Deleting asks for confirmation, updates the push registration, then picks the next page by how
 * many cards remain.
 */
using System;
using System.Linq;
using eCard.Models;
using eCard.Services;
using CommunityToolkit.Mvvm.DependencyInjection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCard.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RequestDetailPage : ContentPage
	{
		/// <summary>
		/// The request shown; set only by Show, so it stays null when the constructor found none.
		/// </summary>
		Request request;

		public RequestDetailPage()
		{
			InitializeComponent();
			Initialize(Ioc.Default.GetRequiredService<LicenseDatabase>().GetRequests().FirstOrDefault());
		}

		public RequestDetailPage(string id)
		{
			InitializeComponent();
			Initialize(Ioc.Default.GetRequiredService<LicenseDatabase>().GetRequest(id));
		}

		private void Initialize(Request request)
		{
			// Without network, the refresh button is removed as the page is built; nothing here
			// puts it back.
			if (Connectivity.NetworkAccess == NetworkAccess.None)
				ToolbarItems.Remove(RefreshItemButton);

			if (request != null)
				Show(request);
		}

		private void Show(Request request)
		{
			this.request = request;
			SubjectLabel.Text = request.Subject;
			TypeLabel.Text = request.Type;
			DivisionLabel.Text = request.Division;
			AcceptedByNMBLabel.Text = $"Accepted by your federation: {(request.IsAcceptedByNMB ? "Yes" : "No")}";
			AcceptedByJALVATRALabel.Text = $"Accepted by the JALVATRA: {(request.IsAcceptedByJALVATRA ? "Yes" : "No")}";
			PaidLabel.Text = $"Paid: {(request.IsPaid ? "Yes" : "No")}";
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Subscribing here and unsubscribing in OnDisappearing keeps the database from holding
			// a handler for a page that is not shown.
			Ioc.Default.GetRequiredService<LicenseDatabase>().OnLicenseChanged += Database_OnLicenseChanged;
		}

		protected override void OnDisappearing()
		{
			Ioc.Default.GetRequiredService<LicenseDatabase>().OnLicenseChanged -= Database_OnLicenseChanged;
			base.OnDisappearing();
		}

		private void Database_OnLicenseChanged(object sender, LicenseChangedEventArgs e)
		{
			// Only changes to this request, and not removals, redraw the page, which reads the
			// stored copy again.
			if (!e.WasRemoved && e.Id == request.Id)
				Show(Ioc.Default.GetRequiredService<LicenseDatabase>().GetRequest(e.Id));
		}

		async void ToolbarItemRefresh_Activated(object sender, EventArgs e)
		{
			if (Connectivity.NetworkAccess == NetworkAccess.None)
			{
				await DisplayAlert("No internet connection", "To refresh a license request you must be connected to the internet.", "OK");
				return;
			}
			var apiService = Ioc.Default.GetRequiredService<ApiService>();
			var database = Ioc.Default.GetRequiredService<LicenseDatabase>();

			// Anything other than a Request, including null, is treated as no longer valid.
			var refreshed = await apiService.ValidateTokenAsync(request.Id) as Request;
			if (refreshed == null)
			{
				await DisplayAlert("Warning", "This license request seems not to be valid anymore.", "OK");
				return;
			}

			// An approved request carries its licence token and becomes that licence.
			if (!string.IsNullOrEmpty(refreshed.UseLicenseToken)
				&& await apiService.ValidateTokenAsync(TokenQuery.LicenseToken + refreshed.UseLicenseToken) is License license)
			{
				// The request leaves the database before the licence, with its photo, is added in
				// its place.
				database.RemoveRequest(refreshed);
				license.ProfileImageData = await apiService.GetProfileImageAsync(new TokenQuery(license.Id));
				database.AddLicense(license);
				await Ioc.Default.GetRequiredService<NavigationService>().GoTo(NavigationService.LicenseDetailPage, license.Id);
				return;
			}

			// The page shows the update through Database_OnLicenseChanged.
			database.UpdateRequest(refreshed);
		}

		async void ToolbarItemDelete_Activated(object sender, EventArgs e)
		{
			// The alert returns true for the accept button, so declining leaves everything
			// unchanged.
			if (!(await DisplayAlert("Information", Application.Current.Resources["RemoveLicenseInfo"].ToString(), "OK", "No, don't remove.")))
				return;

			var database = Ioc.Default.GetRequiredService<LicenseDatabase>();
			var navigationService = Ioc.Default.GetRequiredService<NavigationService>();

			// The push registration is updated only after the request is gone from the database.
			database.RemoveRequest(request.Id);
			await Ioc.Default.GetRequiredService<ApiService>().UpdatePushNotificationsAsync();

			// Navigation follows the count left. One card opens its detail page, none opens the
			// add page, and more opens the list. For example, a single remaining licence gives a
			// total of 1 and opens that licence's detail.
			var total = database.TotalItemsCount();
			if (total == 1 && database.GetLicenses().FirstOrDefault() is License license)
				await navigationService.GoTo(NavigationService.LicenseDetailPage, license.Id, false);
			else if (total == 1)
				await navigationService.GoTo(NavigationService.RequestDetailPage, database.GetRequests().First().Id, false);
			else
				await navigationService.GoTo(total == 0 ? NavigationService.NewLicensePage : NavigationService.LicensesPage);
		}
	}
}
