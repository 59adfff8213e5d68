using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using Welririx.Core;

namespace Welririx.CDR.TradeLicense
{
    /// <summary>
    /// Runs the components' SQL on the database that the start sets in ServerApplication.ConnectionString.
    /// </summary>
    internal static class Database
    {
        /// <summary>
        /// Hands each row to read, the values being the parameters @p0, @p1, ...; answers
        /// Result.NoDataFound when no row is found (or, with RETURNING, changed).
        /// </summary>
        public static Result Query(string sql, Action<SqliteDataReader> read, params object[] values)
        {
            using (var connection = new SqliteConnection(ServerApplication.ConnectionString))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                bool bFound = false;
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        bFound = true;
                        read(reader);
                    }
                }
                return bFound ? Result.Success : Result.NoDataFound;
            }
        }
    }

    /// <summary>
    /// A collection component: the rows that its last Load found.
    /// </summary>
    public abstract class ComponentCollection<T> : IEnumerable
    {
        protected readonly List<T> m_Items = new List<T>();

        public int Count => m_Items.Count;

        public IEnumerator GetEnumerator() => m_Items.GetEnumerator();

        protected Result Load(string sql, Func<SqliteDataReader, T> read, params object[] values)
        {
            m_Items.Clear();
            return Database.Query(sql, r => m_Items.Add(read(r)), values);
        }
    }
}
