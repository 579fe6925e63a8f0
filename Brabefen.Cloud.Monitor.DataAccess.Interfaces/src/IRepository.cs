/*
 * Declares a disposable data-access contract: generic select, insert, update and delete for entity
 * types that need a parameterless constructor, plus stored procedure calls that take named input
 * parameters. Every member is only a signature, so what each one returns depends on the
 * implementing class.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

// Resharper disable UnusedTypeParameter
namespace Brabefen.Cloud.Monitor.DataAccess.Interfaces
{
    /// ----------------------------------------------------------------------------------------
    /// <summary>
    /// Represents a Repository
    /// </summary>
    /// ----------------------------------------------------------------------------------------
    public interface IRepository : IDisposable
    {
        T Select<T>(object id) where T : new();
        ICollection<T> Select<T>() where T : new();
        /// <summary>
        /// A call with no arguments binds to the parameterless overload above, so this overload is
        /// reached only when a filter argument, even null, is passed explicitly.
        /// </summary>
        ICollection<T> Select<T>(Expression filter = null) where T : new();
        
        int Insert<T>(ICollection<T> entities) where T : new();
        T Insert<T>(T entity) where T : new();
        
        T Update<T>(T entity) where T : new();

        int Delete<T>(ICollection<T> entities) where T : new();
        bool Delete<T>(T entity) where T : new();
        bool Delete<T>(object id) where T : new();

        /// <summary>
        /// The typed rows come back through the out collection, separate from the int return value.
        /// </summary>
        int ExecuteReader_StoreProcedure<T>(string storeProcedureName, IDictionary<string, object> inputParameters, out ICollection<T> result) where T : new();
        int ExecuteNonQuery_StoreProcedure(string storeProcedureName, IDictionary<string, object> inputParameters);
        int ExecuteReader_StoreProcedure(string storeProcedureName, IDictionary<string, object> inputParameters, out object result);
        int ExecuteNonQuery_StoreProcedure(string storeProcedureName, IDictionary<string, object> inputParameters, IDictionary<string, object> outputParameters, out IDictionary<string, object> results);

    }
}
