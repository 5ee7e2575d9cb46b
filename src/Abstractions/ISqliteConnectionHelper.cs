/*
 * Declares obtaining a SQLite connection for a given database file name.
 */
namespace eCard.Abstractions
{
    using SQLite;

    public interface ISqliteConnectionHelper
    {
        SQLiteConnection GetConnection(string dbFileName);
    }
}
