/*
 * Keeps one process-wide instance that opens a SQLite file in the app's persistent data folder and
 * stores rows of file name, crc and level in a table keyed by file name. Construction opens the
 * database, makes sure the table exists, upserts a fixed row and reads every row back. Each
 * private helper prepares one query, binds parameters in placeholder order, steps it and releases
 * it. Progress and errors are appended to a text log.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

namespace Magi
{
    public class SqliteManager
    {
        private struct SFileInfo
        {
            public string file;
            public Int32 crc;
            public Int32 level;
        }

        /// <summary>
        /// Every helper uses this connection directly, so the helpers require OpenSQLite to have
        /// run and no close to have happened since.
        /// </summary>
        private SQLiteDB sqlConnection_;
        /// <summary>
        /// Starts null; C# concatenation treats null as empty, so the first += yields just the
        /// appended text.
        /// </summary>
        private string sqlLog_;

        private SqliteManager()
        {
            OpenSQLite();
        }

        /// <summary>
        /// Created by the static initializer, so the constructor, and with it the database open,
        /// has run no later than the first access to Instance.
        /// </summary>
        private static SqliteManager instance_ = new SqliteManager();
        public static SqliteManager Instance
        {
            get { return instance_; }
        }

        /// <summary>
        /// Runs when the garbage collector reclaims the object: closes the connection and clears
        /// the static reference.
        /// </summary>
        ~SqliteManager()
        {
            CloseSQLite();

            instance_ = null;
            sqlConnection_ = null;
        }

        public void OpenSQLite()
        {
            string filename = Application.persistentDataPath + "/fileinfo.db";

            try
            {
                sqlConnection_ = new SQLiteDB();
                sqlConnection_.Open(filename);

                sqlLog_ += "Database created! filename:" + filename;

                // IF NOT EXISTS makes this harmless on every start after the first; the PRIMARY
                // KEY on file allows at most one row per name, which GetFileInfo and
                // UpdateFileInfo rely on.
                SQLiteQuery qry = new SQLiteQuery(sqlConnection_, "CREATE TABLE IF NOT EXISTS [fileinfo] (file varchar2(256) NOT NULL PRIMARY KEY, crc INT, level INT);");
                qry.Step();
                qry.Release();

                // Going through SetFileInfo means a later start updates the existing row instead
                // of breaking the primary-key constraint with a second insert.
                SetFileInfo("dobal", 5555555, 334);

                List<SqliteManager.SFileInfo> listFileInfo;
                this.SelectAllFileInfo(out listFileInfo);
            }
            catch (Exception ex)
            {
                // Errors are only appended to the log, not rethrown, so building the singleton
                // still completes.
                sqlLog_ += "\nTest Fail with Exception " + ex.ToString();
                sqlLog_ += "\n on WebPlayer it must give an exception, it's normal.";
            }
        }

        private void CloseSQLite()
        {
            if (sqlConnection_ != null)
            {
                sqlConnection_.Close();
                sqlConnection_ = null;
            }
        }

        /// <summary>
        /// Looks the name up first, then updates the row if it exists or inserts one otherwise;
        /// calling twice with the same name inserts once, then updates crc and level.
        /// </summary>
        private void SetFileInfo(string file, Int32 crc, Int32 level)
        {
            SFileInfo fi;
            if (GetFileInfo(out fi, file) == true)
            {
                UpdateFileInfo(file, crc, level);
            }
            else
            {
                InsertFileInfo(file, crc, level);
            }
        }

        /// <summary>
        /// Fields are preset to empty and zero so the out value is defined when nothing matches;
        /// since file is the primary key the loop runs at most once, and a non-empty file field is
        /// what reports a match.
        /// </summary>
        private bool GetFileInfo(out SFileInfo fileInfo, string file)
        {
            fileInfo.file = string.Empty;
            fileInfo.crc = 0;
            fileInfo.level = 0;

            string sqlCode = string.Format("select * from [fileinfo] where file=?;");
            SQLiteQuery qry = new SQLiteQuery(sqlConnection_, sqlCode);

            qry.Bind(file);

            while (qry.Step())
            {
                fileInfo.file = qry.GetString("file");
                fileInfo.crc = qry.GetInteger("crc");
                fileInfo.level = qry.GetInteger("level");
            }
            qry.Release();

            return fileInfo.file != string.Empty;
        }

        private void InsertFileInfo(string file, Int32 crc, Int32 level)
        {
            SQLiteQuery qry = new SQLiteQuery(sqlConnection_, "insert into [fileinfo] (file, crc, level) values (?, ?, ?);");

            qry.Bind(file);
            qry.Bind(crc);
            qry.Bind(level);

            qry.Step();
            qry.Release();

            sqlLog_ += "\nInsert File Info.";
        }

        /// <summary>
        /// Deleting a name that has no row affects nothing.
        /// </summary>
        private void DeleteFileInfo(string file)
        {
            SQLiteQuery qry = new SQLiteQuery(sqlConnection_, "delete from [fileinfo] where file = (?);");
            qry.Bind(file);
            qry.Step();
            qry.Release();
        }

        private void UpdateFileInfo(string file, Int32 crc, Int32 level)
        {
            // Bind order must follow the placeholders: crc, level, then file for the WHERE clause;
            // binding in another order would write the wrong values or match the wrong row.
            SQLiteQuery qry = new SQLiteQuery(sqlConnection_, "update [fileinfo] set crc = ?, level = ? where file = ?;");
            qry.Bind(crc);
            qry.Bind(level);
            qry.Bind(file);
            qry.Step();
            qry.Release();
        }

        /// <summary>
        /// Builds a fresh list on each call; an empty table yields an empty list, not null.
        /// </summary>
        private void SelectAllFileInfo(out List<SqliteManager.SFileInfo> listFileInfo)
        {
            listFileInfo = new List<SqliteManager.SFileInfo>();

            string sqlCode = string.Format("select * from [fileinfo];");
            SQLiteQuery qry = new SQLiteQuery(sqlConnection_, sqlCode);

            while (qry.Step())
            {
                SFileInfo fi;
                fi.file = qry.GetString("file");
                fi.crc = qry.GetInteger("crc");
                fi.level = qry.GetInteger("level");

                listFileInfo.Add(fi);
            }

            qry.Release();
        }
    }
}
