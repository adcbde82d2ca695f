/*
 * Manages the app's SQLite database through Android's SQLiteOpenHelper, which compares the stored
 * version with DatabaseVersion. A new database gets the app, passage_pick and app_passage_pick
 * tables from OnCreate. An older one is brought forward by OnUpgrade, which picks steps by the
 * exact old and new version pair and runs the SQL held in the readonly fields. Any pair it does
 * not handle throws, so a new version needs its own steps here as well as a higher
 * DatabaseVersion.
 */
using Android.Content;
using Android.Database.Sqlite;

using System;

namespace SylaVo.Data.SqlContentProvider
{
    public class MiroviaSqlConnection : SQLiteOpenHelper
    {
        /// <summary>
        /// Passed to the base constructor; raising it makes the helper call OnUpgrade with the
        /// stored version as oldVersion and this value as newVersion.
        /// </summary>
        const int DatabaseVersion = 3;

        #region Version 2 SQL
        /****************
         * Version 2 SQL
         ****************/

        readonly string alterTranslationTableAddPickTime = string.Format(
            @"ALTER TABLE [{0}]
            ADD COLUMN [{1}] INTEGER DEFAULT 0;", "translation", "pick_time");

        /// <summary>
        /// Used by both OnCreate and the 1 to 2 upgrade, so new and upgraded databases get the same
        /// table definition.
        /// </summary>
        readonly string createAppTable = string.Format(@"CREATE TABLE [{0}] (
            [{1}] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE,
            [{2}] TEXT NOT NULL UNIQUE,
            [{3}] TEXT NOT NULL UNIQUE);", "app", "_id", "name", "package");

        readonly string dropXrefTable = "DROP TABLE [xref];";

        readonly string dropXrefVerseTable = "DROP TABLE [xref_verse];";

        readonly string createPassagePickTable = string.Format(
            @"CREATE TABLE [{0}] (
            [{1}] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE,
            [{2}] INTEGER NOT NULL,
            [{3}] STRING NOT NULL);", "passage_pick", "_id", "hash",
            "passage_id");

        /// <summary>
        /// Each row links a passage_pick row to an app row by their _id values, so passage_pick and
        /// app are created before this table in both OnCreate and the upgrade.
        /// </summary>
        readonly string createAppPassagePickTable = string.Format(
            @"CREATE TABLE [{0}] (
            [{1}] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE,
            [{2}] INTEGER NOT NULL,
            [{3}] INTEGER NOT NULL,
            [{4}] INTEGER NOT NULL,
            FOREIGN KEY({2}) REFERENCES {5}({1}),
            FOREIGN KEY({3}) REFERENCES {6}({1}));", "app_passage_pick", "_id",
            "passage_pick_id", "app_id", "pick_time",
            "passage_pick", "app");
        #endregion

        #region Version 3 SQL

        /// <summary>
        /// OnUpgrade reads these entries by index, so their order is fixed: read the schema
        /// version, allow schema edits, replace the stored CREATE statement of the text table,
        /// write a higher schema version, then turn edits off. The fourth entry is a format string
        /// filled with the new number.
        /// </summary>
        readonly string[] updateTextTableFixVerseForeignKey = new string[]
        {
            "PRAGMA schema_version",
            "PRAGMA writable_schema = ON",
            string.Format("UPDATE sqlite_master SET sql = 'CREATE TABLE [{0}] ( [{1}] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE, [{2}] INTEGER NOT NULL, [{3}] INTEGER NOT NULL, [{4}] TEXT, FOREIGN KEY({2}) REFERENCES {5}({1}), FOREIGN KEY({3}) REFERENCES {6}({1}))' WHERE type = 'table' AND name = '{0}'",
                "text", "_id", "verse_id", "translation_id", "text", "verse", "translation"),
            "PRAGMA schema_version = {0}",
            "PRAGMA writable_schema = OFF"
        };

        #endregion

        /****************
         * Constructors
         ****************/

        public MiroviaSqlConnection(Context context, string databaseName)
            : base(context, databaseName, null, DatabaseVersion)
        {
        }


        /****************
         * Public
         ****************/

        #region SQLiteOpenHelper Overrides

        public override void OnCreate(SQLiteDatabase db)
        {
            db.ExecSQL(createAppTable);
            db.ExecSQL(createPassagePickTable);
            db.ExecSQL(createAppPassagePickTable);
        }

        public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion)
        {
            var success = false;

            switch (oldVersion)
            {
                case 1:
                    switch (newVersion)
                    {
                        case 2:
                            db.ExecSQL(alterTranslationTableAddPickTime);
                            db.ExecSQL(createAppTable);
                            db.ExecSQL(createPassagePickTable);
                            db.ExecSQL(createAppPassagePickTable);
                            db.ExecSQL(dropXrefTable);
                            db.ExecSQL(dropXrefVerseTable);
                            success = true;
                            break;
                        case 3:
                            // Runs the two single steps in order, so this path reuses their SQL
                            // rather than repeating it.
                            OnUpgrade(db, 1, 2);
                            OnUpgrade(db, 2, 3);
                            success = true;
                            break;
                    }
                    break;
                case 2:
                    switch (newVersion)
                    {
                        case 3:
                            long schemaVersion;

                            // The current schema version is read first so that the later write can
                            // set it one higher, which makes SQLite reload the edited table
                            // definition. For example, a stored value of 12 is written back as 13.
                            using (var schemaCursor = db.RawQuery(updateTextTableFixVerseForeignKey[0], null))
                            {
                                schemaCursor.MoveToFirst();
                                schemaVersion = schemaCursor.GetInt(0);
                            }

                            db.ExecSQL(updateTextTableFixVerseForeignKey[1]);
                            db.ExecSQL(updateTextTableFixVerseForeignKey[2]);
                            db.ExecSQL(string.Format(updateTextTableFixVerseForeignKey[3], schemaVersion + 1));
                            db.ExecSQL(updateTextTableFixVerseForeignKey[4]);
                            success = true;
                            break;
                    }
                    break;
            }

            // Reached for any pair not matched above, such as 2 to 4.
            if (!success)
            {
                throw new InvalidOperationException(string.Format("Invalid upgrade request from version {0} to {1}",
                    oldVersion, newVersion));
            }
        }

        #endregion
    }
}
