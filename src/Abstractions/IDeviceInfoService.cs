/*
 * Declares read-only app and device facts, such as version and screen size, plus setting the
 * locale by culture name.
 */
namespace eCard.Abstractions
{
    public interface IDeviceInfoService
    {
        string PackageName { get; }
        string AppVersionName { get; }
        double DeviceScreenWidth { get; }
        double DeviceScreenHeight { get; }
        string DevicePlatform { get; }
        void SetLocale(string cultureName);
    }
}
