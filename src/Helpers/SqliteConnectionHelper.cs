/*
 * Opens a SQLite connection to the named database file inside the app's data folder, with a new
 * connection on each call.
 */
using System.IO;
using eCard.Abstractions;
using eCard.Helpers;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(SqliteConnectionHelper))]
namespace eCard.Helpers
{
	public class SqliteConnectionHelper : ISqliteConnectionHelper
	{
		public SQLiteConnection GetConnection(string dbFileName)
		{
			return new SQLiteConnection(Path.Combine(FileSystem.AppDataDirectory, dbFileName));
		}
	}
}
