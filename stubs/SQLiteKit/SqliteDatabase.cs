// Replaces the SQLite kit's SqliteDatabase (its DataTable, DataRow and SqliteException are in src/),
// handed on to Microsoft.Data.Sqlite.
using System;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>
/// A database file in persistentDataPath, copied on first use from the one of the same name in
/// StreamingAssets. The connection stays open between calls until ForceClose.
/// </summary>
public class SqliteDatabase
{
    private string m_path;
    private SqliteConnection m_connection;

    /// <summary>
    /// p_overwrite copies the shipped database over the player's one even when it exists.
    /// </summary>
    public SqliteDatabase(string p_dbName, bool p_overwrite)
    {
        m_path = Path.Combine(Application.persistentDataPath, p_dbName);
        string shipped = Path.Combine(Application.streamingAssetsPath, p_dbName);
        Directory.CreateDirectory(Path.GetDirectoryName(m_path));
        if ((p_overwrite || !File.Exists(m_path)) && File.Exists(shipped))
        {
            File.Copy(shipped, m_path, true);
        }
    }

    /// <summary>
    /// The rows of the statement's result: INTEGER values as int, REAL as double, TEXT as string
    /// and NULL as null. Throws SqliteException when the statement fails.
    /// </summary>
    public DataTable ExecuteQuery(string p_query)
    {
        return Run(p_query, command =>
        {
            DataTable table = new DataTable();
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    table.Columns.Add(reader.GetName(i));
                }
                object[] values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = ToValue(reader.GetValue(i));
                    }
                    table.AddRow(values);
                }
            }
            return table;
        });
    }

    public void ExecuteNonQuery(string p_query)
    {
        Run(p_query, command => command.ExecuteNonQuery());
    }

    /// <summary>
    /// Closes the connection; the next call opens it again.
    /// </summary>
    public void ForceClose()
    {
        if (null != m_connection)
        {
            m_connection.Dispose();
            m_connection = null;
        }
    }

    private T Run<T>(string p_query, Func<SqliteCommand, T> p_run)
    {
        try
        {
            using (SqliteCommand command = Open().CreateCommand())
            {
                command.CommandText = p_query;
                return p_run(command);
            }
        }
        catch (Microsoft.Data.Sqlite.SqliteException e)
        {
            throw new global::SqliteException(e.Message + " in: " + p_query);
        }
    }

    private SqliteConnection Open()
    {
        if (null == m_connection)
        {
            // Without pooling, closing really lets go of the file.
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = m_path;
            builder.Pooling = false;
            m_connection = new SqliteConnection(builder.ToString());
            m_connection.Open();
        }
        return m_connection;
    }

    private static object ToValue(object p_value)
    {
        // Values come as their storage class: INTEGER as long, REAL as double, TEXT as string.
        if (p_value is DBNull)
        {
            return null;
        }
        if (p_value is long)
        {
            long whole = (long)p_value;
            return (whole >= int.MinValue && whole <= int.MaxValue) ? (object)(int)whole : whole;
        }
        return p_value;
    }
}
