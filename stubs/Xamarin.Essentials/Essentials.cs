// Stand-in for the Xamarin.Essentials device APIs that eCard calls (network state, launcher, app data folder).
// The package's .NET Standard build throws on every call, so the phone stand-in and the tests use this one.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
	public enum NetworkAccess
	{
		Unknown,
		None,
		Local,
		ConstrainedInternet,
		Internet
	}

	public class ConnectivityChangedEventArgs : EventArgs
	{
		public ConnectivityChangedEventArgs(NetworkAccess access)
		{
			NetworkAccess = access;
		}

		public NetworkAccess NetworkAccess { get; }
	}

	public static class Connectivity
	{
		static NetworkAccess networkAccess = NetworkAccess.Internet;

		/// <summary>
		/// The phone's network state; setting a new value raises ConnectivityChanged.
		/// </summary>
		public static NetworkAccess NetworkAccess
		{
			get => networkAccess;
			set
			{
				if (networkAccess == value)
					return;
				networkAccess = value;
				ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(value));
			}
		}

		public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
	}

	public static class Launcher
	{
		/// <summary>
		/// Prints the address that the phone would open, and raises Opened with it.
		/// </summary>
		public static Task OpenAsync(Uri uri)
		{
			Console.WriteLine($"[open] {uri}");
			Opened?.Invoke(null, uri);
			return Task.CompletedTask;
		}

		public static event EventHandler<Uri> Opened;
	}
}

namespace Xamarin.Essentials
{
	public static class FileSystem
	{
		static string appDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "eCard");

		/// <summary>
		/// The app's own data folder, made on first use; the phone stand-in and the tests may point it elsewhere.
		/// </summary>
		public static string AppDataDirectory
		{
			get => Directory.CreateDirectory(appDataDirectory).FullName;
			set => appDataDirectory = value;
		}
	}
}
