using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using CommunityToolkit.Mvvm.DependencyInjection;
using eCard.Services;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace eCard.Tests
{
	/// <summary>
	/// One start per process: the API replacement on a free loopback port with a copy of its sample
	/// data, and the app on the phone stand-in with an empty data folder.
	/// </summary>
	static class Started
	{
		static readonly string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
		static readonly string sample = Path.Combine(root, "stubs/EcardApi/sample-data.json");
		static readonly string dataFile = Path.Combine(Directory.CreateTempSubdirectory().FullName, "data.json");
		static readonly string api;

		static Started()
		{
			// The app shows stored dates in local time, and the expected texts are those of UTC.
			Environment.SetEnvironmentVariable("TZ", "UTC");
			TimeZoneInfo.ClearCachedData();
			File.Copy(sample, dataFile);
			var server = EcardApi.Program.Build(new[] { "--urls", "http://127.0.0.1:0", dataFile });
			server.StartAsync().Wait();
			api = server.Urls.First() + "/Api/";
			Environment.SetEnvironmentVariable("ECARD_API", api);
			FileSystem.AppDataDirectory = Directory.CreateTempSubdirectory().FullName;
			Phone.Phone.Start();
		}

		public static LicenseDatabase Database => Ioc.Default.GetRequiredService<LicenseDatabase>();

		/// <summary>
		/// No stored cards, the sample data, the network on and the "Add new license" page shown.
		/// </summary>
		public static void Reset()
		{
			Phone.Phone.Run(() =>
			{
				foreach (var license in Database.GetLicenses())
					Database.RemoveLicense(license);
				foreach (var request in Database.GetRequests())
					Database.RemoveRequest(request);
			});
			File.Copy(sample, dataFile, true);
			Connectivity.NetworkAccess = NetworkAccess.Internet;
			Phone.Phone.Alerts.Clear();
			Phone.Phone.Choose("Add new license");
		}

		public static void Add(string token)
		{
			Phone.Phone.Type(token);
			Phone.Phone.Click("Submit");
		}

		/// <summary>
		/// Sets one value of the API replacement's data, found by a dotted path; null removes it.
		/// </summary>
		public static void Edit(string path, JsonNode value)
		{
			var data = JsonNode.Parse(File.ReadAllText(dataFile));
			var names = path.Split('.');
			var parent = names.SkipLast(1).Aggregate(data, (node, name) => node[name]).AsObject();
			if (value == null)
				parent.Remove(names.Last());
			else
				parent[names.Last()] = value;
			File.WriteAllText(dataFile, data.ToJsonString());
		}

		/// <summary>
		/// Starts the phone stand-in as its own process, as the README does, and returns its screen.
		/// </summary>
		public static string RunPhone(string dataHome, params string[] args)
		{
			var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
			var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
			start.ArgumentList.Add(Path.Combine(root, "stubs/Phone/bin", configuration, "net10.0/Phone.dll"));
			args.ToList().ForEach(start.ArgumentList.Add);
			start.Environment["ECARD_API"] = api;
			start.Environment["XDG_DATA_HOME"] = dataHome;
			using var process = Process.Start(start);
			var screen = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			Assert.Equal(0, process.ExitCode);
			return screen;
		}
	}
}
