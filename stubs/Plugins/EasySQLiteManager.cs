// Stands in for the database asset's EasySQLiteManager component: one SQLite file in persistentDataPath through sqlite-net.
using System;
using System.Collections.Generic;
using System.IO;
using SQLite;
using UnityEngine;

public class EasySQLiteManager : MonoBehaviour
{
    // Inspector setting: the database file, e.g. "realrenoapp_local.bytes".
    public string databaseName = string.Empty;

    SQLiteConnection _db;

    public class PrimaryKey : PrimaryKeyAttribute { }

    // Opens on first use. A missing file is copied from StreamingAssets, or else built there by running
    // the StreamingAssets script of the same name ending in ".sql".
    SQLiteConnection Open()
    {
        if (_db != null)
            return _db;
        Directory.CreateDirectory(Application.persistentDataPath);
        string path = Path.Combine(Application.persistentDataPath, databaseName);
        string shipped = Path.Combine(Application.streamingAssetsPath, databaseName);
        bool create = false;
        if (!File.Exists(path))
        {
            if (File.Exists(shipped))
                File.Copy(shipped, path);
            else
                create = true;
        }
        _db = new SQLiteConnection(path);
        // The given SQL compares with double-quoted strings, which this sqlite build refuses by default.
        SQLitePCL.raw.sqlite3_db_config(_db.Handle, 1013 /*DQS_DML*/, 1, out _);
        if (create)
        {
            string script = File.ReadAllText(Path.ChangeExtension(shipped, ".sql"));
            if (SQLitePCL.raw.sqlite3_exec(_db.Handle, script, out string error) != SQLitePCL.raw.SQLITE_OK)
            {
                Close();
                File.Delete(path);
                throw SQLiteException.New(SQLite3.Result.Error, databaseName + ": " + error);
            }
        }
        return _db;
    }

    public List<T> Select<T>(string sql) where T : new()
    {
        return Open().Query<T>(sql);
    }

    public void Insert<T>(T row)
    {
        Open().Insert(row, typeof(T));
    }

    public void UpdateRecord<T>(T row)
    {
        TableMapping map = Open().GetMapping(typeof(T));
        TableMapping.Column key = Key(map, typeof(T));
        List<string> sets = new List<string>();
        List<object> args = new List<object>();
        foreach (TableMapping.Column c in map.Columns)
        {
            if (c == key)
                continue;
            sets.Add("\"" + c.Name + "\" = ?");
            args.Add(c.GetValue(row));
        }
        args.Add(key.GetValue(row));
        _db.Execute("UPDATE \"" + map.TableName + "\" SET " + string.Join(", ", sets) + " WHERE \"" + key.Name + "\" = ?", args.ToArray());
    }

    public void Delete<T>(T row)
    {
        TableMapping map = Open().GetMapping(typeof(T));
        TableMapping.Column key = Key(map, typeof(T));
        _db.Execute("DELETE FROM \"" + map.TableName + "\" WHERE \"" + key.Name + "\" = ?", key.GetValue(row));
    }

    // sqlite-net knows a key only by its own attribute type, not one derived from it, so the row's
    // key column is the property marked with this component's PrimaryKey.
    static TableMapping.Column Key(TableMapping map, Type type)
    {
        foreach (TableMapping.Column c in map.Columns)
        {
            if (type.GetProperty(c.PropertyName).IsDefined(typeof(PrimaryKey), true))
                return c;
        }
        throw new NotSupportedException(type.Name + " has no primary key");
    }

    public void DeleteAll<T>()
    {
        Open().DeleteAll<T>();
    }

    public void Close()
    {
        if (_db != null)
            _db.Close();
        _db = null;
    }

    // Reopens the database file, e.g. after a download has replaced it.
    public void ChangeDatabase()
    {
        Close();
        Open();
    }
}
