using eCard.Abstractions;
using eCard.Helpers;
using Xamarin.Forms;

[assembly: Dependency(typeof(ApplicationStorage))]
namespace eCard.Helpers
{
	/// <summary>
	/// Settings kept in the application properties, which the platform keeps across starts.
	/// </summary>
	public class ApplicationStorage : IApplicationStorage
	{
		public bool TryReadSetting(string name, out object value)
		{
			return Application.Current.Properties.TryGetValue(name, out value);
		}

		public void WriteSetting(string name, object value)
		{
			Application.Current.Properties[name] = value;
		}

		public void Save()
		{
			Application.Current.SavePropertiesAsync();
		}
	}
}
