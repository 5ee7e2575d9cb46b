// Phone stand-in: the part of a Xamarin.Forms platform that the app's shared code needs to run here
// (main thread, timers, named sizes, assemblies for [assembly: Dependency], system resources,
// application properties kept in a file, device info). It renders nothing.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
	/// <summary>
	/// The main thread: work posted to it runs in order on whichever thread pumps it, and async
	/// void handlers count as pending work until they end.
	/// </summary>
	public class MainThread : SynchronizationContext
	{
		readonly BlockingCollection<(SendOrPostCallback callback, object state)> queue = new();
		int operations;
		Thread pumping;

		public bool IsCurrent => pumping == Thread.CurrentThread;

		public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

		public override void Send(SendOrPostCallback d, object state)
		{
			if (IsCurrent)
			{
				d(state);
				return;
			}
			using var done = new ManualResetEventSlim();
			Post(s => { d(s); done.Set(); }, state);
			done.Wait();
		}

		public override void OperationStarted() => Interlocked.Increment(ref operations);
		public override void OperationCompleted() => Interlocked.Decrement(ref operations);
		public override SynchronizationContext CreateCopy() => this;

		/// <summary>
		/// Runs the action, then all work it leads to, until nothing is queued or pending.
		/// </summary>
		public void Run(Action action, Action afterEach, TimeSpan timeout)
		{
			var previous = Current;
			SetSynchronizationContext(this);
			pumping = Thread.CurrentThread;
			var deadline = DateTime.UtcNow + timeout;
			try
			{
				action();
				afterEach();
				while (true)
				{
					if (queue.TryTake(out var work, operations > 0 ? 50 : 0))
					{
						work.callback(work.state);
						afterEach();
					}
					else if (operations <= 0 && queue.Count == 0)
						return;
					else if (DateTime.UtcNow > deadline)
						throw new TimeoutException("The app's work did not end in time.");
				}
			}
			finally
			{
				pumping = null;
				SetSynchronizationContext(previous);
			}
		}
	}

	class PlatformServices : IPlatformServices
	{
		readonly MainThread mainThread;

		public PlatformServices(MainThread mainThread) => this.mainThread = mainThread;

		public bool IsInvokeRequired => !mainThread.IsCurrent;
		public string RuntimePlatform => Device.Android;
		public OSAppTheme RequestedTheme => OSAppTheme.Dark;

		public void BeginInvokeOnMainThread(Action action) => mainThread.Post(_ => action(), null);
		public Ticker CreateTicker() => new StandInTicker();
		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
		public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
		public string GetMD5Hash(string input) => GetHash(input);
		public Color GetNamedColor(string name) => Color.Default;

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
		{
			NamedSize.Micro => 10,
			NamedSize.Small => 14,
			NamedSize.Medium => 17,
			NamedSize.Large => 22,
			_ => 14
		};

		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new(new Size(0, 0));
		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken);
		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
		public void OpenUriAction(Uri uri) => Launcher.OpenAsync(uri);
		public void QuitApplication() { }

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(_ => BeginInvokeOnMainThread(() =>
			{
				if (!callback())
					timer.Dispose();
			}), null, interval, interval);
		}
	}

	class StandInTicker : Ticker
	{
		protected override void EnableTimer() { }
		protected override void DisableTimer() { }
	}

	class SystemResources : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	class ScreenInfo : DeviceInfo
	{
		public override Size PixelScreenSize => new(1080, 1920);
		public override Size ScaledScreenSize => new(360, 640);
		public override double ScalingFactor => 3;
	}

	/// <summary>
	/// Keeps Application.Properties in a file of the app's data folder, as the phone does.
	/// </summary>
	class PropertiesFile : IDeserializer
	{
		static string Path => System.IO.Path.Combine(FileSystem.AppDataDirectory, "properties.json");

		public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(
			File.Exists(Path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(Path)) : new Dictionary<string, object>());

		public Task SerializePropertiesAsync(IDictionary<string, object> properties)
		{
			File.WriteAllText(Path, JsonConvert.SerializeObject(properties));
			return Task.CompletedTask;
		}
	}
}
