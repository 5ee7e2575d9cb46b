/*
 * Binds the page to the device info service, then asks the API for the newest version for this
 * platform without waiting in the constructor.
 */
namespace eCard.Views
{
	using Abstractions;
	using CommunityToolkit.Mvvm.DependencyInjection;
	using Services;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPage : ContentPage
	{
		public AboutPage()
		{
			this.InitializeComponent();
			var deviceInfo = DependencyService.Get<IDeviceInfoService>();
			this.BindingContext = deviceInfo;
			this.ShowNewestVersion(deviceInfo.DevicePlatform);
		}

		private async void ShowNewestVersion(string platform)
		{
			var version = await Ioc.Default.GetRequiredService<ApiService>().CheckVersionAsync(platform);
			// A null version shows as "unknown".
			this.NewestVersionLabel.Text = $"Newest version: {version ?? "unknown"}";
		}
	}
}
