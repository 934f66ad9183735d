/*
 * Each public call builds one command through CreateCommand and runs it. The overloads that take a
 * connection string open a connection in WithConnection, pass it to the matching overload that
 * takes a connection, and dispose it when that call returns. Every result is fully read before
 * returning (an int, a scalar object or a filled DataSet), so nothing refers to the connection
 * after it closes. Only ExecuteNonQuery has an overload that takes a transaction.
 */
namespace JSON.GTA.DAL
{
    using System;
    using System.Data;
    using System.Data.SQLite;

    /// <summary>
    /// Runs one command against a connection string (a connection of its own, opened and closed
    /// here), an open connection (left open, so that several calls share its transaction) or a
    /// transaction.
    /// </summary>
    public static class SqliteHelper
    {
        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SQLiteParameter[] parameters)
        {
            // The lambda runs inside WithConnection's using block, so the affected-row count is
            // read before the connection is disposed.
            return WithConnection(connectionString, connection => ExecuteNonQuery(connection, commandType, commandText, parameters));
        }

        public static int ExecuteNonQuery(SQLiteConnection connection, CommandType commandType, string commandText, params SQLiteParameter[] parameters)
        {
            using (var command = CreateCommand(connection, null, commandType, commandText, parameters))
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// The command runs on the transaction's own connection and is enlisted in it; nothing here
        /// commits the transaction or closes the connection.
        /// </summary>
        public static int ExecuteNonQuery(SQLiteTransaction transaction, CommandType commandType, string commandText, params SQLiteParameter[] parameters)
        {
            using (var command = CreateCommand(transaction.Connection, transaction, commandType, commandText, parameters))
                return command.ExecuteNonQuery();
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SQLiteParameter[] parameters)
        {
            return WithConnection(connectionString, connection => ExecuteScalar(connection, commandType, commandText, parameters));
        }

        public static object ExecuteScalar(SQLiteConnection connection, CommandType commandType, string commandText, params SQLiteParameter[] parameters)
        {
            using (var command = CreateCommand(connection, null, commandType, commandText, parameters))
                return command.ExecuteScalar();
        }

        public static DataTable ExecuteDataTable(string connectionString, CommandType commandType, string commandText, params SQLiteParameter[] parameters)
        {
            return WithConnection(connectionString, connection => ExecuteDataTable(connection, commandType, commandText, parameters));
        }

        public static DataTable ExecuteDataTable(SQLiteConnection connection, CommandType commandType, string commandText, params SQLiteParameter[] parameters)
        {
            // Only the first result set is kept; any further tables the command text yields are
            // dropped.
            return ExecuteDataSet(connection, commandType, commandText, parameters).Tables[0];
        }

        public static DataSet ExecuteDataSet(string connectionString, CommandType commandType, string commandText, params SQLiteParameter[] parameters)
        {
            return WithConnection(connectionString, connection => ExecuteDataSet(connection, commandType, commandText, parameters));
        }

        /// <summary>
        /// Gives one table per result set of the command text.
        /// </summary>
        public static DataSet ExecuteDataSet(SQLiteConnection connection, CommandType commandType, string commandText, params SQLiteParameter[] parameters)
        {
            var dataSet = new DataSet();
            // The connection passed in is already open, so Fill leaves it open, as the helper's
            // connection-sharing calls need.
            using (var command = CreateCommand(connection, null, commandType, commandText, parameters))
            using (var adapter = new SQLiteDataAdapter(command))
                adapter.Fill(dataSet);
            return dataSet;
        }

        /// <summary>
        /// Opens a new connection for one call; the using block disposes it after the result is
        /// computed, and also when the call throws.
        /// </summary>
        private static T WithConnection<T>(string connectionString, Func<SQLiteConnection, T> call)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                return call(connection);
            }
        }

        /// <summary>
        /// The connection overloads pass a null transaction. A params call with no arguments gives
        /// an empty array, while a null array skips AddRange.
        /// </summary>
        private static SQLiteCommand CreateCommand(SQLiteConnection connection, SQLiteTransaction transaction, CommandType commandType, string commandText, SQLiteParameter[] parameters)
        {
            var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandType = commandType;
            command.CommandText = commandText;
            if (parameters != null)
                command.Parameters.AddRange(parameters);
            return command;
        }
    }
}
