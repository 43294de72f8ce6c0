/*
 * Lazily creates one SQLite async connection to a fixed database file in the app's files directory
 * and caches it, so every later Connection read returns that same instance.
 */
using PersonGenerator.Core;
using SQLite;

namespace PersonGenerator.Droid.Services
{
    public class DatabaseService : IDatabaseService
    {
        private SQLiteAsyncConnection _connection;

        public SQLiteAsyncConnection Connection
        {
            get
            {
                if (_connection != null)
                    return _connection;

                _connection = new SQLiteAsyncConnection("/data/user/0/com.quateria.persongenerator/files/persongenerator.sqlite", true);
                return _connection;
            }
        }
    }
}
