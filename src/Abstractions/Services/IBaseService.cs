/*
 * Generic persistence contract for the entity services. T must be a class with a parameterless
 * constructor that exposes an id of type TId, and TId must support equality comparison.
 */
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IBaseService<T, TId> where T : class, IEntityId<TId>, new() where TId : IEquatable<TId>
    {
        Task InsertAsync(T model);
        Task UpdateAsync(T model);
        Task UpsertAsync(T model);
        Task<T> GetByIdAsync(TId id);

        Task DeleteAsync(T model);
        Task DeleteOldAsync(IEnumerable<T> localList, IEnumerable<T> list);
        Task Populate(IEnumerable<T> list);
    }
}
