using System.Linq;
using System.Threading.Tasks;
using eCard.Abstractions;
using eCard.Helpers;
using eCard.Models.PushNotification;
using Xamarin.Forms;

[assembly: Dependency(typeof(NotificationService))]
namespace eCard.Helpers
{
	/// <summary>
	/// Registers this installation for pushes with the API, and tells the user what a push says.
	/// </summary>
	public class NotificationService : INotificationService
	{
		/// <summary>
		/// The push channel that the platform sends with "PushNotificationDeviceRegistered".
		/// </summary>
		public static string RegistrationId { get; set; }

		public async Task RegisterForPushNotificationsAsync(IApiConnector client, string[] tags)
		{
			var installation = new DeviceInstallation
			{
				InstallationId = client.InstallationId,
				Platform = Device.RuntimePlatform switch
				{
					Device.iOS => "apns",
					Device.UWP => "wns",
					_ => "gcm"
				},
				PushChannel = RegistrationId,
				Tags = tags.ToList()
			};
			// A push carries the Message that App.ProcessPushMessage reads.
			installation.Templates.Add("message", new PushTemplate
			{
				Body = "{\"data\":{\"message\":{\"Tag\":\"$(Tag)\",\"MessageId\":\"$(MessageId)\",\"MessageParameters\":$(MessageParameters)}}}"
			});

			await client.Post("installations", installation);
		}

		public async Task NotifyUserAsync(string message)
		{
			await Application.Current.MainPage.DisplayAlert("eCard", message, "OK");
		}
	}
}
