/*
 * Reports the app assembly's name and version, the scaled screen size and the runtime platform
 * through DependencyService, and switches the thread's formatting and UI culture.
 */
using System.Globalization;
using eCard.Abstractions;
using eCard.Helpers;
using Xamarin.Forms;

[assembly: Dependency(typeof(DeviceInfoService))]
namespace eCard.Helpers
{
	public class DeviceInfoService : IDeviceInfoService
	{
		public string PackageName => typeof(App).Assembly.GetName().Name;
		public string AppVersionName => typeof(App).Assembly.GetName().Version.ToString(3);
		public double DeviceScreenWidth => Device.Info.ScaledScreenSize.Width;
		public double DeviceScreenHeight => Device.Info.ScaledScreenSize.Height;
		public string DevicePlatform => Device.RuntimePlatform;

		public void SetLocale(string cultureName)
		{
			CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(cultureName);
		}
	}
}
