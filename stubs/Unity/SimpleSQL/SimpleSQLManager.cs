// Stand-in for the SimpleSQL asset's SimpleSQLManager: a component holding a SQLite database file in the
// persistent data folder, handing each call on to sqlite-net's SQLiteConnection.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SQLite;
using UnityEngine;

namespace SimpleSQL
{
    public class SimpleSQLManager : MonoBehaviour
    {
        /// <summary>File name of the database inside Application.persistentDataPath (set by the host).</summary>
        public string databaseFile = "local.db";

        protected SQLiteConnection _db;

        /// <summary>Opens the connection on first use, or again when forced.</summary>
        protected void Initialize(bool forceReinitialize)
        {
            if (_db != null && !forceReinitialize) return;
            Close();
            string fileName = string.IsNullOrEmpty(databaseFile) ? "local.db" : databaseFile;
            string documentsPath = Path.Combine(Application.persistentDataPath, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(documentsPath));
            CreateConnection(documentsPath);
        }

        protected virtual void CreateConnection(string documentsPath)
        {
            _db = new SQLiteConnection(documentsPath);
        }

        private void Close()
        {
            if (_db == null) return;
            _db.Close();
            _db = null;
        }

        public CreateTableResult CreateTable<T>()
        {
            Initialize(false);
            return _db.CreateTable<T>();
        }

        public int Execute(string query, params object[] args)
        {
            Initialize(false);
            return _db.Execute(query, args);
        }

        public List<T> Query<T>(string query, params object[] args) where T : new()
        {
            Initialize(false);
            return _db.Query<T>(query, args);
        }

        public TableQuery<T> Table<T>() where T : new()
        {
            Initialize(false);
            return _db.Table<T>();
        }

        public int Insert(object obj)
        {
            Initialize(false);
            return _db.Insert(obj);
        }

        public int InsertAll(IEnumerable objects)
        {
            Initialize(false);
            return _db.InsertAll(objects);
        }

        public int UpdateTable(object obj)
        {
            Initialize(false);
            return _db.Update(obj);
        }

        public int Delete<T>(T obj)
        {
            Initialize(false);
            return _db.Delete(obj);
        }

        private void OnApplicationQuit()
        {
            Close();
        }

        private void OnDestroy()
        {
            Close();
        }
    }
}
