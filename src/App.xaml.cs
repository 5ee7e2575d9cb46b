/*
 * Startup and push-notification handling for the app. Unless a startup error was passed in, the
 * constructor seeds persisted properties, registers singleton services, builds the root page,
 * navigates to a start page and subscribes to push, device-registration and token-from-URL
 * messages. A push payload becomes a Message whose tag prefix picks what to revalidate: one stored
 * request, or all licenses for a user. ApiService does the revalidation, LicenseDatabase stores
 * the results, and the user is notified only when something changed. Services must be registered
 * before SetMainPage runs, because it resolves them from Ioc.Default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using eCard.Abstractions;
using eCard.Helpers;
using eCard.Models;
using eCard.Models.PushNotification;
using eCard.Services;
using eCard.ViewModels;
using eCard.Views;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.DependencyInjection;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using Device = Xamarin.Forms.Device;

namespace eCard
{
	public partial class App : Application
	{
		const bool UseDummyData = false;

		public App(string startupError = null)
		{
			InitializeComponent();

			// A non-null startupError short-circuits startup: ErrorPage is shown and no services,
			// subscriptions, culture or connectivity handling are set up.
			if (startupError != null)
			{
				Current.MainPage = new ErrorPage(startupError);
				return;
			}

			// Defaults are added only when the key is missing, so values kept from a previous run
			// survive. Current_ConnectivityChanged casts "requiresPushUpdate" to bool, so this key
			// must exist before any connectivity event arrives.
			if (!Current.Properties.ContainsKey("requiresPushUpdate"))
			{
				Current.Properties.Add("requiresPushUpdate", false);
			}

			if (!Current.Properties.ContainsKey("lastSyncDate"))
			{
				Current.Properties.Add("lastSyncDate", DateTime.Now);
			}

			// Every service is a singleton, so push handling, navigation and the menu all share
			// one LicenseDatabase and one NavigationService.
			Ioc.Default.ConfigureServices(new ServiceCollection()
				.AddSingleton<IApiConnector, ApiConnector>()
				.AddSingleton<MenuPageViewModel>()
				.AddSingleton<RootPage>()
				.AddSingleton<NavigationService>()
				.AddSingleton<ApiService>()
				.AddSingleton<LicenseDatabase>()
				.BuildServiceProvider());

			SetMainPage();

			MessagingCenter.Subscribe<string, string>(this, "PushNotificationReceived", (sender, message) =>
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					await ProcessPushMessage(message);
				});
			});

			// The registration id is stored on NotificationService before the push update is
			// queued on the main thread.
			MessagingCenter.Subscribe<string, string>(this, "PushNotificationDeviceRegistered", (sender, registrationId) =>
			{
				NotificationService.RegistrationId = registrationId;
				Device.BeginInvokeOnMainThread(async () =>
				{
					await UpdatePushNotification();
				});
			});

			MessagingCenter.Subscribe<string, string>(this, "NewTokenViaUrlReceived", async (sender, token) =>
			{
				await Ioc.Default.GetService<NavigationService>().GoTo(NavigationService.NewLicensePage, token);
			});

			// The culture is set inside this main-thread block and again directly below; only this
			// block also passes the locale to the platform's IDeviceInfoService.
			Device.BeginInvokeOnMainThread(() =>
			{
				CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-GB");
				CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-GB");
				DependencyService.Get<IDeviceInfoService>().SetLocale("en-GB");
			});

			CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-GB");
			CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-GB");

			Connectivity.ConnectivityChanged += Current_ConnectivityChanged;
		}

		private void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
		{
			// The update runs only when the network is available and an update was flagged. The
			// flag is cleared first, so later connectivity events do not start it again.
			if (e.NetworkAccess != NetworkAccess.None && (bool)Current.Properties["requiresPushUpdate"])
			{
				Current.Properties["requiresPushUpdate"] = false;
				Device.BeginInvokeOnMainThread(async () =>
				{
					await UpdatePushNotification();
				});
			}
		}

		async Task UpdatePushNotification()
		{
			await Ioc.Default.GetService<ApiService>().UpdatePushNotificationsAsync();
		}

		/// <summary>
		/// The tag prefix picks the branch, and any other tag returns without notifying. Every
		/// early return in either branch also skips the notification at the end.
		/// </summary>
		async Task ProcessPushMessage(string payload)
		{
			var apiService = Ioc.Default.GetService<ApiService>();
			var database = Ioc.Default.GetService<LicenseDatabase>();

			var message = JsonConvert.DeserializeObject<Message>(payload);

			if (message.Tag.StartsWith(Message.LicenseRequestTagFormat))
			{
				var currentRequest = database.GetRequestByTag(message.Tag);

				// A push for a request that is not stored locally is ignored.
				if (currentRequest == null) return;

				// ValidateTokenAsync returns object. "as Request" yields null for any other type,
				// and that ends processing just like a failed database update does.
				var updatedRequest = await apiService.ValidateTokenAsync(currentRequest.Id) as Request;

				if (updatedRequest == null || database.UpdateRequest(updatedRequest) == false) return;
			}
			else if (message.Tag.StartsWith(Message.UserTagFormat))
			{
				var licenses = database.GetLicensesByTag(message.Tag);

				// No stored licenses for this tag means nothing to validate or report.
				if (licenses.Count == 0) return;

				bool hasUpdated = false;

				// All validations run at once. Results are read only after WhenAll, so .Result no
				// longer waits. Each result is read as License.
				var tasks = new List<Task<object>>();

				foreach (var license in licenses)
				{
					tasks.Add(apiService.ValidateTokenAsync(license.Id));
				}

				await Task.WhenAll(tasks);

				foreach (var task in tasks)
				{
					var result = task.Result as License;

					if (result == null) continue;

					var savedLicense = database.GetLicense(result.Id);

					// The stored profile image is copied onto the fresh result, so the update
					// keeps the saved image rather than whatever the result holds.
					result.ProfileImageData = savedLicense.ProfileImageData;

					// With |=, one successful update is enough: results false, true, false give
					// true.
					hasUpdated |= database.UpdateLicense(result);
				}

				if (hasUpdated == false) return;
			}
			else return;

			await DependencyService.Get<INotificationService>().NotifyUserAsync(message.ToString());
		}

		public void SetMainPage()
		{
			var licenseDatabase = Ioc.Default.GetService<LicenseDatabase>();
			var navigationService = Ioc.Default.GetService<NavigationService>();
			var menuViewModel = Ioc.Default.GetService<MenuPageViewModel>();

			licenseDatabase.OnLicenseCountChanged += menuViewModel.LicenseCountChanged;

			var rootPage = Ioc.Default.GetService<RootPage>();

			// Page keys are registered here and later resolved by GoTo, including the navigation
			// to NewLicensePage triggered from URL tokens.
			navigationService.Initialize(rootPage.Detail as NavigationPage);
			navigationService.AddPage(NavigationService.AboutPage, typeof(AboutPage));
			navigationService.AddPage(NavigationService.LicensesPage, typeof(LicensesPage));
			navigationService.AddPage(NavigationService.LicenseDetailPage, typeof(LicenseDetailPage));
			navigationService.AddPage(NavigationService.RequestDetailPage, typeof(RequestDetailPage));
			navigationService.AddPage(NavigationService.NewLicensePage, typeof(NewLicensePage));

			// The count-changed handler is attached before these initial counts are set, so later
			// database changes keep the menu up to date.
			menuViewModel.Initialize(
				licenseDatabase.GetLicenses().Count(), 
				licenseDatabase.GetRequests().Count());

			MainPage = rootPage;

			Task task = null;

			switch (licenseDatabase.TotalItemsCount())
			{
				case 0:// no licenses and no requests: go to NewLicensePage
					task = navigationService.GoTo(NavigationService.NewLicensePage);
					break;
				case 1:// one license or one request: go to that page
					{
						// With exactly one item in total, a non-null first license means that item
						// is a license; otherwise it must be the single request.
						if (licenseDatabase.GetLicenses().FirstOrDefault() != null)
						{
							task = navigationService.GoTo(NavigationService.LicenseDetailPage);
						}
						else
						{
							task = navigationService.GoTo(NavigationService.RequestDetailPage);
						}
						break;
					}
				default: // more than one license or request: go to LicensesPage
					task = navigationService.GoTo(NavigationService.LicensesPage);
					break;
			}

			// Blocks the calling thread until the start navigation completes.
			Task.WaitAll(task);
		}
	}
}
