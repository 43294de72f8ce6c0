/*
 * Supplies the SQLite async connection that BaseViewModel resolves and exposes.
 */
using SQLite;

namespace PersonGenerator.Core;

public interface IDatabaseService
{
    SQLiteAsyncConnection Connection { get; }
}
