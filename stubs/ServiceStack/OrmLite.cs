// Stands in for the ServiceStack framework (not served): the OrmLite subset the device code calls,
// over SQLite through Microsoft.Data.Sqlite on the system's libsqlite3 (SQLitePCLRaw.bundle_sqlite3).
// A table per type, named after it, a column per public property; the key is the property marked
// [PrimaryKey] or named Id; enums are stored by name, DateTime as round-trip text, other complex
// values as JSON (ServiceStack.Text). Values always go in as parameters. Filters given as
// expressions are applied to the selected rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Data.Sqlite;
using ServiceStack.Data;
using ServiceStack.DataAnnotations;
using ServiceStack.Text;

namespace ServiceStack.Data
{
    /// <summary>Opens connections to one database.</summary>
    public interface IDbConnectionFactory
    {
        IDbConnection OpenDbConnection();

        IDbConnection CreateDbConnection();
    }
}

namespace ServiceStack.DataAnnotations
{
    /// <summary>Marks the key column.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }
}

namespace ServiceStack.OrmLite
{
    /// <summary>Makes the connections of a kind of database.</summary>
    public interface IOrmLiteDialectProvider
    {
        DbConnection CreateConnection(string connectionString);
    }

    /// <summary>The SQLite dialect.</summary>
    public static class SqliteDialect
    {
        public static IOrmLiteDialectProvider Provider { get; } = new SqliteOrmLiteDialectProvider();
    }

    public class SqliteOrmLiteDialectProvider : IOrmLiteDialectProvider
    {
        static SqliteOrmLiteDialectProvider()
        {
            // Microsoft.Data.Sqlite.Core looks for the bundle by name, which fails in some application domains.
            SQLitePCL.Batteries_V2.Init();
        }

        /// <summary>A file path, ":memory:", or a whole "Data Source=..." connection string.</summary>
        public DbConnection CreateConnection(string connectionString)
        {
            return new SqliteConnection(connectionString.IndexOf('=') >= 0 ? connectionString : "Data Source=" + connectionString);
        }
    }

    /// <summary>
    /// Opens connections of a connection string. ":memory:" is one in-memory database shared by the
    /// connections of this factory, kept while the factory lives.
    /// </summary>
    public class OrmLiteConnectionFactory : IDbConnectionFactory, IDisposable
    {
        private readonly string connectionString;
        private readonly IOrmLiteDialectProvider dialectProvider;
        private DbConnection memoryKeeper;

        public OrmLiteConnectionFactory(string connectionString, IOrmLiteDialectProvider dialectProvider)
        {
            this.dialectProvider = dialectProvider;
            this.connectionString = connectionString == ":memory:"
                ? "Data Source=ormlite-" + Guid.NewGuid().ToString("N") + ";Mode=Memory;Cache=Shared"
                : connectionString;
            if (connectionString == ":memory:")
            {
                memoryKeeper = OpenDbConnection() as DbConnection;
            }
        }

        public string ConnectionString
        {
            get { return connectionString; }
        }

        public IDbConnection CreateDbConnection()
        {
            return dialectProvider.CreateConnection(connectionString);
        }

        public IDbConnection OpenDbConnection()
        {
            var connection = CreateDbConnection();
            connection.Open();
            return connection;
        }

        /// <summary>The other databases of the application, by name.</summary>
        public static Dictionary<string, OrmLiteConnectionFactory> NamedConnections { get; } = new Dictionary<string, OrmLiteConnectionFactory>();

        public void RegisterConnection(string namedConnection, string connectionString, IOrmLiteDialectProvider dialectProvider)
        {
            NamedConnections[namedConnection] = new OrmLiteConnectionFactory(connectionString, dialectProvider);
        }

        /// <summary>Opens a connection to the database registered under the name.</summary>
        public IDbConnection OpenDbConnection(string namedConnection)
        {
            return NamedConnections[namedConnection].OpenDbConnection();
        }

        public void Dispose()
        {
            memoryKeeper?.Dispose();
            memoryKeeper = null;
        }
    }

    /// <summary>The read, write and schema calls on a connection.</summary>
    public static class OrmLiteExtensions
    {
        /// <summary>Opens a connection to the database registered under the name with the factory.</summary>
        public static IDbConnection OpenDbConnection(this IDbConnectionFactory dbFactory, string namedConnection)
        {
            return ((OrmLiteConnectionFactory)dbFactory).OpenDbConnection(namedConnection);
        }

        /// <summary>Creates the table of T and its indexes unless it exists; true when it was created.</summary>
        public static bool CreateTableIfNotExists<T>(this IDbConnection db)
        {
            var model = ModelDefinition.Of(typeof(T));
            var exists = Convert.ToInt64(Scalar(db, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @p0", model.TableName)) > 0;
            if (exists)
            {
                return false;
            }

            var columns = model.Fields.Select(f => Quote(f.Name) + " " + f.ColumnType
                + (f == model.PrimaryKey ? " PRIMARY KEY" + (f.AutoIncrement ? " AUTOINCREMENT" : string.Empty) : string.Empty));
            Execute(db, "CREATE TABLE IF NOT EXISTS " + Quote(model.TableName) + " (" + string.Join(", ", columns) + ")");
            foreach (var field in model.Fields.Where(f => f.Index != null))
            {
                Execute(db, "CREATE " + (field.Index.Unique ? "UNIQUE " : string.Empty) + "INDEX IF NOT EXISTS "
                    + Quote("idx_" + model.TableName + "_" + field.Name).ToLowerInvariant() + " ON " + Quote(model.TableName) + " (" + Quote(field.Name) + ")");
            }
            return true;
        }

        public static List<T> Select<T>(this IDbConnection db)
        {
            var model = ModelDefinition.Of(typeof(T));
            var rows = new List<T>();
            using (var command = Command(db, "SELECT " + string.Join(", ", model.Fields.Select(f => Quote(f.Name))) + " FROM " + Quote(model.TableName)))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = Activator.CreateInstance<T>();
                    for (var i = 0; i < model.Fields.Count; i++)
                    {
                        model.Fields[i].Property.SetValue(row, FromDb(reader.GetValue(i), model.Fields[i].Property.PropertyType), null);
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        public static List<T> Select<T>(this IDbConnection db, Expression<Func<T, bool>> predicate)
        {
            return db.Select<T>().Where(predicate.Compile()).ToList();
        }

        /// <summary>Inserts the row; with selectIdentity, returns the id the database gave it.</summary>
        public static long Insert<T>(this IDbConnection db, T obj, bool selectIdentity = false)
        {
            var model = ModelDefinition.Of(typeof(T));
            var fields = model.Fields.Where(f => !f.AutoIncrement).ToList();
            Execute(db, "INSERT INTO " + Quote(model.TableName) + " (" + string.Join(", ", fields.Select(f => Quote(f.Name)))
                + ") VALUES (" + string.Join(", ", fields.Select((f, i) => "@p" + i)) + ")", fields.Select(f => f.GetDbValue(obj)).ToArray());
            return selectIdentity ? Convert.ToInt64(Scalar(db, "SELECT last_insert_rowid()")) : 0;
        }

        public static void InsertAll<T>(this IDbConnection db, IEnumerable<T> objs)
        {
            using (var transaction = db.BeginTransaction())
            {
                foreach (var obj in objs)
                {
                    db.Insert(obj);
                }
                transaction.Commit();
            }
        }

        /// <summary>Updates the row of the object's key; returns the rows changed.</summary>
        public static int Update<T>(this IDbConnection db, T obj)
        {
            var model = ModelDefinition.Of(typeof(T));
            var fields = model.Fields.Where(f => f != model.PrimaryKey).ToList();
            var values = fields.Select(f => f.GetDbValue(obj)).Concat(new[] { model.PrimaryKey.GetDbValue(obj) }).ToArray();
            return Execute(db, "UPDATE " + Quote(model.TableName) + " SET " + string.Join(", ", fields.Select((f, i) => Quote(f.Name) + " = @p" + i))
                + " WHERE " + Quote(model.PrimaryKey.Name) + " = @p" + fields.Count, values);
        }

        /// <summary>Deletes the row of the object's key; returns the rows deleted.</summary>
        public static int Delete<T>(this IDbConnection db, T obj)
        {
            var model = ModelDefinition.Of(typeof(T));
            return Execute(db, "DELETE FROM " + Quote(model.TableName) + " WHERE " + Quote(model.PrimaryKey.Name) + " = @p0", model.PrimaryKey.GetDbValue(obj));
        }

        /// <summary>Deletes the rows that match; returns the rows deleted.</summary>
        public static int Delete<T>(this IDbConnection db, Expression<Func<T, bool>> where)
        {
            return db.Select(where).Sum(row => db.Delete(row));
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static IDbCommand Command(IDbConnection db, string sql, params object[] values)
        {
            var command = db.CreateCommand();
            command.CommandText = sql;
            for (var i = 0; i < values.Length; i++)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        private static int Execute(IDbConnection db, string sql, params object[] values)
        {
            using (var command = Command(db, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        private static object Scalar(IDbConnection db, string sql, params object[] values)
        {
            using (var command = Command(db, sql, values))
            {
                return command.ExecuteScalar();
            }
        }

        internal static object ToDb(object value, Type type)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return value.ToString();
            }
            if (type == typeof(bool))
            {
                return (bool)value ? 1L : 0L;
            }
            if (type == typeof(DateTime))
            {
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }
            if (type == typeof(Guid))
            {
                return value.ToString();
            }
            if (type == typeof(string) || type == typeof(byte[]) || type.IsPrimitive || type == typeof(decimal))
            {
                return value;
            }
            return JsonSerializer.SerializeToString(value, type);
        }

        internal static object FromDb(object value, Type type)
        {
            if (value == null || value is DBNull)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return Enum.Parse(type, value.ToString());
            }
            if (type == typeof(bool))
            {
                return Convert.ToInt64(value) != 0;
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (type == typeof(Guid))
            {
                return new Guid(value.ToString());
            }
            if (type == typeof(string) || type == typeof(byte[]))
            {
                return value;
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            return JsonSerializer.DeserializeFromString(value.ToString(), type);
        }
    }

    internal class FieldDefinition
    {
        public PropertyInfo Property;
        public string Name;
        public string ColumnType;
        public bool AutoIncrement;
        public IndexAttribute Index;

        public object GetDbValue(object obj)
        {
            return OrmLiteExtensions.ToDb(Property.GetValue(obj, null), Property.PropertyType);
        }
    }

    internal class ModelDefinition
    {
        private static readonly Dictionary<Type, ModelDefinition> Models = new Dictionary<Type, ModelDefinition>();

        public string TableName;
        public List<FieldDefinition> Fields;
        public FieldDefinition PrimaryKey;

        public static ModelDefinition Of(Type type)
        {
            lock (Models)
            {
                ModelDefinition model;
                if (!Models.TryGetValue(type, out model))
                {
                    model = new ModelDefinition
                    {
                        TableName = type.Name,
                        Fields = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                            .Select(p => new FieldDefinition
                            {
                                Property = p,
                                Name = p.Name,
                                ColumnType = ColumnType(p.PropertyType),
                                AutoIncrement = p.IsDefined(typeof(AutoIncrementAttribute), true),
                                Index = (IndexAttribute)p.GetCustomAttributes(typeof(IndexAttribute), true).FirstOrDefault(),
                            })
                            .ToList(),
                    };
                    model.PrimaryKey = model.Fields.FirstOrDefault(f => f.Property.IsDefined(typeof(PrimaryKeyAttribute), true))
                        ?? model.Fields.FirstOrDefault(f => f.Name == "Id")
                        ?? model.Fields.First();
                    Models[type] = model;
                }
                return model;
            }
        }

        private static string ColumnType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(bool) || (type.IsPrimitive && type != typeof(float) && type != typeof(double)))
            {
                return "INTEGER";
            }
            if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
            {
                return "REAL";
            }
            if (type == typeof(byte[]))
            {
                return "BLOB";
            }
            return "TEXT";
        }
    }
}
