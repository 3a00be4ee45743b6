/*
 * Generic asynchronous persistence contract that every repository above extends.
 */
using FENLEVIA.App.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    /// <summary>
    /// T must be a class with a parameterless constructor that implements IEntityId&lt;TId&gt;, and
    /// TId must be IEquatable, which both the int and string keys used here satisfy.
    /// </summary>
    public interface IRepository<T, TId>
        where T : class, IEntityId<TId>, new()
        where TId : IEquatable<TId>
    {
        Task<T> GetByIdAsync(TId id);
        Task<IEnumerable<T>> GetAllAsync();
        Task UpdateAsync(T obj);
        Task InsertAsync(T obj);
        Task InsertAllAsync(IEnumerable<T> list);

        /// <summary>
        /// Declared separately from InsertAsync and UpdateAsync.
        /// </summary>
        Task UpsertAsync(T obj);

        Task DeleteAsync(TId id);
        Task DeleteAllAsync();
        Task DeleteAsync(T obj);
        /// <summary>
        /// CreateTable and DropTable act on the backing table itself, not on rows.
        /// </summary>
        Task CreateTable();
        Task DropTable();

    }
}
