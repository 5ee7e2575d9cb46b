// Replacement for the card issuer's web API: serves under Api/ what the eCard app calls, from a
// JSON data file named on the command line and read again at each request.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace EcardApi
{
	public static class Program
	{
		/// <summary>
		/// The latest push registration of each installation id.
		/// </summary>
		public static ConcurrentDictionary<string, JsonNode> Installations { get; } = new();

		public static void Main(string[] args) => Build(args).Run();

		/// <summary>
		/// Takes the web host's options (such as --urls) and, last, the data file.
		/// </summary>
		public static WebApplication Build(string[] args)
		{
			var dataFile = args.Last();
			var builder = WebApplication.CreateBuilder(args.SkipLast(1).ToArray());
			builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
			var app = builder.Build();
			JsonNode Data(string part) => JsonNode.Parse(File.ReadAllText(dataFile))[part];

			// A card is found by the token that the app posts: the 11 characters after its prefix.
			IResult Card(string part, JsonObject query, Func<JsonNode, IResult> found)
			{
				var card = Data(part)[(string)query["token"] ?? ""];
				return card == null ? Results.NotFound() : found(card);
			}

			app.MapPost("/Api/licenses", (JsonObject query) => Card("licenses", query, card => Results.Json(card)));
			app.MapPost("/Api/requests", (JsonObject query) => Card("requests", query, card => Results.Json(card)));
			app.MapPost("/Api/profileImages", (JsonObject query) =>
				Card("photos", query, photo => Results.Bytes(Convert.FromBase64String((string)photo), "image/png")));
			app.MapGet("/Api/version", () => Results.Json(Data("version")));
			app.MapPost("/Api/installations", (JsonObject installation) =>
			{
				Installations[(string)installation["installationId"]] = installation;
				Console.WriteLine($"[installation] {installation["installationId"]} {installation["platform"]} {installation["pushChannel"]} tags: {string.Join(",", installation["tags"].AsArray())}");
				return Results.Ok();
			});
			return app;
		}
	}
}
