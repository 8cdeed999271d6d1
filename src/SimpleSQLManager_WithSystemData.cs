/*
 * Replaces the connection with SQLiteConnection_WithSystemData at creation, so Query can return
 * rows as a DataTable; Query's cast relies on that override.
 */
using SimpleSQL;
using System.Data;
using UnityEngine;

public class SimpleSQLManager_WithSystemData : SimpleSQLManager
{
    protected override void CreateConnection(string documentsPath)
    {
        _db = new SQLiteConnection_WithSystemData(documentsPath);
    }

    public DataTable Query(string query, params object[] args)
    {
        Initialize(false);
        return ((SQLiteConnection_WithSystemData)_db).Query(query, args);
    }
}
