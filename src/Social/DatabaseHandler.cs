using System;
using System.Collections.Generic;

/// <summary>
/// The game's databases of assets, one of each type, made on first use.
/// </summary>
public static class DatabaseHandler
{
    private static readonly Dictionary<Type, object> databases = new Dictionary<Type, object>();

    public static T GetDatabaseOfType<T>() where T : class, new()
    {
        object database;
        if (!databases.TryGetValue(typeof(T), out database))
        {
            database = new T();
            databases[typeof(T)] = database;
        }
        return (T)database;
    }
}
