/*
 * Generic repository contract over Entity Framework entities: find all, by id or by predicate,
 * plus insert, update and delete, each returning an IEnumerable. Only FindById lacks the
 * EntityObject constraint.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects.DataClasses;
using System.Linq.Expressions;

namespace AlraVia.Orca.P2PDelivery.ClientDataAccess
{
    public interface IRepository
    {
        IEnumerable<T> FindAll<T>() where T : EntityObject;
        IEnumerable<T> FindById<T>(int id);
        IEnumerable<T> FindBy<T>(Expression<Func<T, bool>> predicate) where T : EntityObject;

        IEnumerable<T> Insert<T>(T entity) where T : EntityObject;
        IEnumerable<T> Update<T>(T entity) where T : EntityObject;
        IEnumerable<T> Delete<T>(T entity) where T : EntityObject;
    }
}
