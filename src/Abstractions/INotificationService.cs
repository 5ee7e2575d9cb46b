/*
 * Declares tagged push registration through an API connector, and notifying the user with a
 * message.
 */
namespace eCard.Abstractions
{
    using System.Threading.Tasks;

    public interface INotificationService
    {
        Task RegisterForPushNotificationsAsync(IApiConnector client, string[] tags);
        Task NotifyUserAsync(string message);
    }
}
