using SQLite;

namespace Core.Database
{
    /// <summary>Implemented by each platform head, which knows where its database file lives.</summary>
    public interface ISQLiteFactory
    {
        SQLiteConnection GetConnection();
    }
}
