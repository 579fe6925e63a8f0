/*
 * Picks a repository implementation for the chosen data provider and passes the caller's settings
 * dictionary to the SQL Server repository's constructor.
 */
using System.Collections.Generic;
using Brabefen.Cloud.Monitor.DataAccess.Interfaces;
using Brabefen.Cloud.Monitor.DataAccess.SqlServer;

namespace Brabefen.Cloud.Monitor.DataAccess
{
    public enum DataProvider
    {
        SqlServer,
        OleDb,
        Odbc
    }

    public class RepositoryContextFactory
    {
        public IRepository GetRepositoryContext(DataProvider providerType, IDictionary<string, object> settings)
        {
            IRepository repositoryContext = null;
            switch (providerType)
            {
                case DataProvider.SqlServer:
                    // The factory reads no settings itself; the whole dictionary goes to the
                    // SqlServerRepository constructor.
                    repositoryContext = new SqlServerRepository(settings);
                    break;
                case DataProvider.Odbc:
                    break;
            }
            return repositoryContext;
        }
    }
}
