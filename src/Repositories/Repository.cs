/*
 * Generic base for the SQLite repositories, where each method makes one synchronous call on the
 * Connection from BaseRepository and returns an already completed task. Awaiting the result
 * therefore does not move the work off the calling thread. T must be a class with a parameterless
 * constructor and an Id of type TId, which the by-id calls use as the primary key.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;

namespace FENLEVIA.App.Repositories
{
    public abstract class Repository<T, TId> : BaseRepository, IRepository<T, TId> where T : class, IEntityId<TId>, new() where TId : IEquatable<TId>
    {
        public Repository(ISqlService sqlService) : base(sqlService)
        { }

        public virtual Task<T> GetByIdAsync(TId id)
        {
            // Find returns null rather than throwing when no row has that key.
            return Task.FromResult(Connection.Find<T>(id));
        }

        public virtual Task<IEnumerable<T>> GetAllAsync()
        {
            // The table query is deferred: rows are read when the caller enumerates the result,
            // and read again on each enumeration.
            return Task.FromResult(Connection.Table<T>().Cast<T>());
        }

        public virtual Task InsertAsync(T obj)
        {
            Connection.Insert(obj);

            return Task.FromResult(0);
        }

        public Task InsertAllAsync(IEnumerable<T> list)
        {
            Connection.InsertAll(list);

            return Task.FromResult(0);
        }

        public virtual Task UpdateAsync(T obj)
        {
            Connection.Update(obj);

            return Task.FromResult(0);
        }

        public virtual Task UpsertAsync(T obj)
        {
            // A row with the same primary key is replaced; otherwise a new row is inserted.
            Connection.InsertOrReplace(obj);

            return Task.FromResult(0);
        }

        public Task DeleteAllAsync()
        {
            Connection.DeleteAll<T>();

            return Task.FromResult(0);
        }

        public virtual async Task DeleteAsync(T obj)
        {
            await DeleteAsync(obj.Id);
        }

        public virtual Task DeleteAsync(TId id)
        {
            Connection.Delete<T>(id);

            return Task.FromResult(0);
        }

        public virtual Task CreateTable()
        {
            Connection.CreateTable<T>();
            return Task.FromResult(0);
        }

        public virtual Task DropTable()
        {
            Connection.DropTable<T>();
            return Task.FromResult(0);
        }
    }
}
