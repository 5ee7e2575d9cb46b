/*
 * Shows the stored licences and requests in one list sorted by subject, rebuilding it from the
 * local database when the page appears unless the same set of IDs is already shown.
 * Pull-to-refresh checks each entry's token with the API service, saves the results to the
 * database and updates the matching list items. A request that carries a licence token is replaced
 * in place by the licence it yields. Selecting an item opens the licence or request detail page,
 * and removing one deletes it from the database after the user confirms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using eCard.Helpers;
using eCard.Models;
using eCard.Services;
using eCard.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicensesPage : ContentPage
    {
        /// <summary>
        /// Refresh, appearing and removal all edit this model's Items, and it is also the page's
        /// binding context.
        /// </summary>
        readonly LicensesViewModel Model;

        public LicensesPage()
        {
            InitializeComponent();

			// The command wraps the async refresh so a binding can start it.
			Model = new LicensesViewModel
			{
				RefreshItems = new Command(async () => await RefreshItems())
			};

			BindingContext = Model;
		}

		async Task RefreshItems()
		{
			// IsRefreshing stays true until every check below has finished, including the second
			// validation of approved requests.
			Model.IsRefreshing = true;
			var apiService = Ioc.Default.GetRequiredService<ApiService>();
			var database = Ioc.Default.GetRequiredService<LicenseDatabase>();
			var tasks = new List<Task<object>>();
			foreach (var license in Model.Items) {
				tasks.Add(apiService.ValidateTokenAsync(license.Id));
			}

			// Every token is checked in parallel; a faulted task, null result or error message leaves
			// that entry unchanged, so one failing check does not stop the refresh.
			await Task.WhenAll(tasks.ToArray());
			foreach (var task in tasks) {
				if (task.IsFaulted || task.Result == null || task.Result is string) {
					continue;
				}

				if (task.Result is License) {
					var license = (License) task.Result;
					// The stored profile image is copied onto the validated licence before the
					// database entry is overwritten with it.
					license.ProfileImageData = database.GetLicense(license.Id).ProfileImageData;
					database.UpdateLicense(license);
					var licenseItem = Model.Items.FirstOrDefault(i => i.Id == license.Id);
					if (licenseItem != null) {
						// The list item gets the licence with its dates made local by DateHelper.
						licenseItem.Update(DateHelper.MakeDateTimeLocal(license));
					}
				} else {
					var request = task.Result as Request;
					var item = Model.Items.FirstOrDefault(i => i.Id == request.Id);
					if (!string.IsNullOrEmpty(request.UseLicenseToken)) {
						// A request with a licence token has been approved; the prefixed token is
						// validated as a licence, and only a licence result turns the request
						// into a licence.
						var license = await apiService.ValidateTokenAsync(TokenQuery.LicenseToken + request.UseLicenseToken) as License;
						if (license != null) {
							database.RemoveRequest(request);
							license.ProfileImageData =
								await apiService.GetProfileImageAsync(new TokenQuery(license.Id));
							database.AddLicense(license);
							// Removing the old item and inserting the new one at the same index
							// keeps the converted entry in its list position instead of appending
							// it.
							var itemIndex = Model.Items.IndexOf(item);
							Model.Items.Remove(item);
							Model.Items.Insert(itemIndex, new LicenseListItemViewModel(DateHelper.MakeDateTimeLocal(license)));
						}
					} else {
						// A request without a licence token is saved as returned and its list item
						// is updated.
						database.UpdateRequest(request);
						if (item != null) {
							item.Update(request);
						}
					}
				}
			}

			Model.IsRefreshing = false;
		}

		private async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
		{
			var licenseItem = args.SelectedItem as LicenseListItemViewModel;
			if (licenseItem == null)
				return;

			var navigationService = Ioc.Default.GetRequiredService<NavigationService>();
			if (licenseItem.IsRequest) {
				await navigationService.GoTo(NavigationService.RequestDetailPage, licenseItem.Id);
			}
			else {
                await navigationService.GoTo(NavigationService.LicenseDetailPage, licenseItem.Id);
			}

			// Clearing the selection lets the same item be tapped again after returning, because
			// the selection event fires only when the selected item changes.
			ItemsListView.SelectedItem = null;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			var database = Ioc.Default.GetRequiredService<LicenseDatabase>();
			var items = new List<LicenseListItemViewModel>();
			foreach (var license in database.GetLicenses()) {
				items.Add(new LicenseListItemViewModel(license));
			}

			foreach (var request in database.GetRequests()) {
				items.Add(new LicenseListItemViewModel(request));
			}

			// Sorting happens before the comparison, but the early return below compares only
			// counts and IDs. For example, shown IDs {A, B} and stored IDs {B, A} match, so the
			// list is not rebuilt.
			items = items.OrderBy(i => i.Subject).ToList();
			var itemIds = items.Select(i => i.Id).ToList();
            if (Model.Items.Count == items.Count && Model.Items.All(l => itemIds.Contains(l.Id)))
                return;
            Model.Items.Clear();
            foreach (var item in items)
            {
                Model.Items.Add(item);
            }
        }

		private async void RemoveEntry_Clicked(object sender, EventArgs e)
		{
			// The confirmation is true only when the user taps "OK".
			var okCancel = await DisplayAlert("Information",
				Application.Current.Resources["RemoveLicenseInfo"].ToString(), "OK", "No, don't remove.");

			if (!okCancel)
				return;

			var menuItem = (MenuItem) sender;
			var entry = menuItem.CommandParameter as LicenseListItemViewModel;
			var apiService = Ioc.Default.GetRequiredService<ApiService>();
			var database = Ioc.Default.GetRequiredService<LicenseDatabase>();

			if (entry.IsRequest) {
				database.RemoveRequest(entry.Id);
			}
			else {
				database.RemoveLicense(entry.Id);
			}

			// The push notification update runs only after the entry has been removed from the
			// database.
			await apiService.UpdatePushNotificationsAsync();
			Model.Items.Remove(entry);
			// When exactly one entry remains, the app goes straight to its detail page and checks
			// licences before requests.
			if (database.TotalItemsCount() == 1) {
				var navigationService = Ioc.Default.GetRequiredService<NavigationService>();
				var licenses = database.GetLicenses();
				if (licenses.Count > 0) { 
					await navigationService.GoTo(NavigationService.LicenseDetailPage, licenses.First().Id, false);
				}
				else {
					await navigationService.GoTo(NavigationService.RequestDetailPage, database.GetRequests().First().Id,
						false);
				}
			}
		}
	}
}
