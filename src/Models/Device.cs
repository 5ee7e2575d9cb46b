/*
 * Observable device description holding manufacturer, model, platform and app version. Each setter
 * goes through SetProperty, which raises change notification only when the value actually differs,
 * so bound views refresh only on real changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Essentials;

namespace eCard.Models
{
    public class Device : ObservableObject
    {
        private string _manufacturer;
        public string Manufacturer
        {
            get => _manufacturer;
            set => SetProperty(ref _manufacturer, value);
        }

        private string _model;
        public string Model
        {
            get => _model;
            set => SetProperty(ref _model, value);
        }

        private string _platform;
        public string Platform
        {
            get => _platform;
            set => SetProperty(ref _platform, value);
        }

        private string _appVersion;
        public string AppVersion
        {
            get => _appVersion;
            set => SetProperty(ref _appVersion, value);
        }
    }
}
