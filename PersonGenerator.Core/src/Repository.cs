using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using SQLite;

namespace PersonGenerator.Core;

public interface IRepository<T> where T : new()
{
    /// <summary>The rows matching the predicate (all when null), ordered by orderBy when given.</summary>
    Task<List<T>> Get<TValue>(Expression<Func<T, bool>> predicate = null, Expression<Func<T, TValue>> orderBy = null);

    /// <summary>Gives the number of rows inserted.</summary>
    Task<int> Insert(T entity);

    /// <summary>Gives the number of rows deleted.</summary>
    Task<int> Delete(T entity);
}

/// <summary>
/// Reads and writes one table through the given connection; the table is created on first use.
/// </summary>
public class Repository<T> : IRepository<T> where T : new()
{
    private readonly SQLiteAsyncConnection _connection;
    private readonly Lazy<Task> _createTable;

    public Repository(SQLiteAsyncConnection connection)
    {
        _connection = connection;
        _createTable = new Lazy<Task>(() => _connection.CreateTableAsync<T>(), LazyThreadSafetyMode.ExecutionAndPublication);
    }

    public async Task<List<T>> Get<TValue>(Expression<Func<T, bool>> predicate = null, Expression<Func<T, TValue>> orderBy = null)
    {
        await _createTable.Value;

        var query = _connection.Table<T>();
        if (predicate != null) query = query.Where(predicate);
        if (orderBy != null) query = query.OrderBy(orderBy);

        return await query.ToListAsync();
    }

    public async Task<int> Insert(T entity)
    {
        await _createTable.Value;

        return await _connection.InsertAsync(entity);
    }

    /// <summary>A null entity deletes nothing and gives 0.</summary>
    public async Task<int> Delete(T entity)
    {
        if (entity == null) return 0;

        await _createTable.Value;

        return await _connection.DeleteAsync(entity);
    }
}
