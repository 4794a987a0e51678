/*
 * Wraps one SQLite connection from the platform's ISQLite service and gives typed access to user
 * data tables and lookup list tables. The constructor creates every table before use. Readers
 * query under a static lock and materialize results with ToList. Writers stamp each row with a
 * sequence number from App.apc and this install's id before updating or inserting. Those stamps
 * drive sync: the NotSynced queries return rows written by this install above a given sequence,
 * and the Delete...Table methods purge rows at or below one. User records and toasters are removed
 * by setting a deleted flag rather than deleting rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;
using brivaria.ibdfighter.Helper;

// SQLite Documentation: http://blog.xamarin.com/getting-started-with-sqlite-in-xamarin-forms/

namespace brivaria.ibdfighter
{
    public class DatabaseHelper
    {
        /// <summary>
        /// Static, so every DatabaseHelper instance serializes on this same object, not just its
        /// own calls.
        /// </summary>
        static object locker = new object();

        /// <summary>
        /// Left unassigned when obtaining the connection fails in the constructor.
        /// </summary>
        SQLiteConnection database;

        public DatabaseHelper()
        {
            // Each CreateTable creates its table from the mapped class when missing. A failure
            // stops the remaining ones and is reported through App.apc.PostException instead of
            // being thrown, so construction still completes.
            try
            {
                database = DependencyService.Get<ISQLite>().GetConnection();
                database.CreateTable<user_record>();
                database.CreateTable<user_comment>();
                database.CreateTable<user_exception>();
                database.CreateTable<user_webcontent>();
                database.CreateTable<user_toaster>();
                database.CreateTable<list_drink>();
                database.CreateTable<list_sport>();
                database.CreateTable<list_stress>();
                database.CreateTable<list_symptom>();
                database.CreateTable<list_medicament>();
                database.CreateTable<list_treatment>();
                database.CreateTable<list_relax>();
                database.CreateTable<user_profile>();
            }
            catch (Exception ex)
            {
                App.apc.PostException("DatabaseHelper::DatabaseHelper:Exception " + ex.ToString());
            }
        }

        public void DeleteTables()
        {
            // Clears rows from the same thirteen tables the constructor creates but keeps the
            // tables themselves. All statements share one try, so a failure leaves the later
            // tables untouched and is only reported.
            try
            {
                database.Execute("DELETE FROM user_record");
                database.Execute("DELETE FROM user_comment");
                database.Execute("DELETE FROM user_exception");
                database.Execute("DELETE FROM user_webcontent");
                database.Execute("DELETE FROM user_profile");
                database.Execute("DELETE FROM user_toaster");
                database.Execute("DELETE FROM list_drink");
                database.Execute("DELETE FROM list_sport");
                database.Execute("DELETE FROM list_stress");
                database.Execute("DELETE FROM list_symptom");
                database.Execute("DELETE FROM list_medicament");
                database.Execute("DELETE FROM list_treatment");
                database.Execute("DELETE FROM list_relax");
             }
            catch (Exception ex)
            {
                App.apc.PostException("DatabaseHelper::DeleteTables:Exception " + ex.ToString());
            }
        }

        public void DeleteExceptionTable(long lSequence)
        {
            try
            {
                // Inclusive bound: with lSequence 120, rows stamped 1 to 120 are deleted and row
                // 121 stays, whichever device stamped them, so rows above a sync watermark
                // survive.
                database.Execute("DELETE FROM user_exception WHERE sync_sequence <= ?", lSequence);
            }
            catch (Exception ex)
            {
                App.apc.PostException("DatabaseHelper::DeleteExceptionTable:Exception " + ex.ToString());
            }
        }

        public void DeleteCommentTable(long lSequence)
        {
            try
            {
                // Same inclusive purge as DeleteExceptionTable, applied to comments.
                database.Execute("DELETE FROM user_comment WHERE sync_sequence <= ?", lSequence);
            }
            catch (Exception ex)
            {
                App.apc.PostException("DatabaseHelper::DeleteCommentTable:Exception " + ex.ToString());
            }
        }

        public IEnumerable<user_record> GetUserRecords(int limit)
        {
            lock (locker)
            {
                // Sorts newest first by original_updated_at, skips soft-deleted rows, then keeps
                // at most limit rows. ToList runs the query while the lock is held, which a
                // deferred sequence returned unevaluated would not.
                return (from i in database.Table<user_record>() select i).OrderByDescending(e => e.original_updated_at).Where(x => !x.deleted).Take(limit).ToList();
            }
        }

        public IEnumerable<list_drink> GetListDrink()
        {
            lock (locker)
            {
                // Returns only rows with valid equal to 1, sorted by their English text; the other
                // list getters below follow the same pattern.
                return (from i in database.Table<list_drink>() select i).OrderBy(e => e.translation_en).Where(e => e.valid == 1).ToList();
            }
        }

        public IEnumerable<list_sport> GetListSport()
        {
            lock (locker)
            {
                return (from i in database.Table<list_sport>() select i).OrderBy(e => e.translation_en).Where(e => e.valid == 1).ToList();
            }
        }

        public IEnumerable<list_stress> GetListStress()
        {
            lock (locker)
            {
                return (from i in database.Table<list_stress>() select i).OrderBy(e => e.translation_en).Where(e => e.valid == 1).ToList();
            }
        }

        public IEnumerable<list_symptom> GetListSymptom()
        {
            lock (locker)
            {
                return (from i in database.Table<list_symptom>() select i).OrderBy(e => e.translation_en).Where(e => e.valid == 1).ToList();
            }
        }

        public IEnumerable<list_medicament> GetListMedicament()
        {
            lock (locker)
            {
                return (from i in database.Table<list_medicament>() select i).OrderBy(e => e.translation_en).Where(e => e.valid == 1).ToList();
            }
        }

        public IEnumerable<list_treatment> GetListTreatment()
        {
            lock (locker)
            {
                // Treatments are sorted by item_id instead of by English text.
                return (from i in database.Table<list_treatment>() select i).OrderBy(e => e.item_id).Where(e => e.valid == 1).ToList();
            }
        }

        public IEnumerable<list_relax> GetListRelax()
        {
            lock (locker)
            {
                return (from i in database.Table<list_relax>() select i).OrderBy(e => e.translation_en).Where(e => e.valid == 1).ToList();
            }
        }

        public user_profile GetLastUserProfile()
        {
            lock (locker)
            {
                // Newest profile by original_updated_at, or null when the table is empty; unlike
                // the record and toaster queries, no deleted filter is applied.
                return (from i in database.Table<user_profile>() select i).OrderByDescending(e => e.original_updated_at).ToList().FirstOrDefault();
            }
        }

        public user_webcontent GetLastUserWebcontent(string page_name)
        {
            lock (locker)
            {
                // Newest row whose page_name equals the argument exactly, or null when none does.
                return (from i in database.Table<user_webcontent>() select i).OrderByDescending(e => e.original_updated_at).Where(e => e.page_name == page_name).ToList().FirstOrDefault();
            }
        }

        public user_toaster GetUserToaster()
        {
            lock (locker)
            {
                // Newest non-deleted toaster, or null when none remain.
                var tr = (from i in database.Table<user_toaster>() select i).OrderByDescending(e => e.original_updated_at).Where(x => !x.deleted).ToList().FirstOrDefault();

                // IDF-12
                // delete the item after it is retrieved so that not to be retrieved again
                if (tr != null)
                {
                    // Reading and marking happen under one lock, so two callers cannot both
                    // receive the same toaster. The row is restamped with a new sequence and this
                    // install's id so the NotSynced query reports the deletion. The returned
                    // object already has deleted set.
                    tr.sync_sequence = App.apc.GetMasterSequenceIncrement(true);
                    tr.sync_device = App.context.InstallGuid;
                    tr.updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
                    tr.original_updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
                    tr.deleted = true;
                    database.Update(tr);
                }

                return tr;
            }
        }

        // IDF-38
        // Remove unused data to save space
        public void DeleteUnusedData(Guid record_id, string page_name)
        {
            try
            {
                // Keeps only the row whose record_id equals record_id.ToString() for this page and
                // deletes every other row of that page; rows of other pages are untouched. Runs
                // without the lock, and failures are reported, not thrown.
                database.Execute(@"DELETE FROM user_webcontent
                                    WHERE page_name = ?
                                        AND record_id <> ?", page_name, record_id.ToString());
            }
            catch (Exception ex)
            {
                App.apc.PostException("DatabaseHelper::DeleteUnusedData:Exception " + ex.ToString());
            }
        }

        // IDF-119, IDF-123, IDF-128, IDF-129
        public IEnumerable<user_record> GetUserRecordsNotSynced(long lSequence)
        {
            lock (locker)
            {
                // Strictly greater than lSequence and stamped by this install: with lSequence 50,
                // rows at 49 and 50 are skipped and 51 is returned, and rows carrying another
                // device's id are left out.
                return (from i in database.Table<user_record>() select i).Where(x => x.sync_sequence > lSequence && x.sync_device == App.context.InstallGuid).ToList();
            }
        }

        public IEnumerable<user_comment> GetCommentItemsNotSynced(long lSequence)
        {
            lock (locker)
            {
                // Same filter as GetUserRecordsNotSynced; the other NotSynced queries below repeat
                // it for their tables.
                return (from i in database.Table<user_comment>() select i).Where(x => x.sync_sequence > lSequence && x.sync_device == App.context.InstallGuid).ToList();
            }
        }

        public IEnumerable<user_exception> GetExceptionItemsNotSynced(long lSequence)
        {
            lock (locker)
            {
                return (from i in database.Table<user_exception>() select i).Where(x => x.sync_sequence > lSequence && x.sync_device == App.context.InstallGuid).ToList();
            }
        }

        public IEnumerable<user_profile> GetProfileItemsNotSynced(long lSequence)
        {
            lock (locker)
            {
                return (from i in database.Table<user_profile>() select i).Where(x => x.sync_sequence > lSequence && x.sync_device == App.context.InstallGuid).ToList();
            }
        }

        public IEnumerable<user_toaster> GetUserToastersNotSynced(long lSequence)
        {
            lock (locker)
            {
                return (from i in database.Table<user_toaster>() select i).Where(x => x.sync_sequence > lSequence && x.sync_device == App.context.InstallGuid).ToList();
            }
        }

        public void SaveUserRecordItem(user_record item)
        {
            lock (locker)
            {
                // Each save takes a fresh sequence and this install's id first, so the NotSynced
                // queries pick the row up for any lSequence lower than the new value.
                item.sync_sequence = App.apc.GetMasterSequenceIncrement(true);
                item.sync_device = App.context.InstallGuid;

                // Update matches by primary key and returns the affected row count; any count
                // other than 1 means no existing row, so the item is inserted. created_at and
                // updated_at are not set here, unlike in SaveTable.
                if (database.Update(item) != 1)
                    database.Insert(item);
            }
        }

        public void SaveCommentItem(user_comment item)
        {
            lock (locker)
            {
                // Same stamp-then-upsert steps as SaveUserRecordItem.
                item.sync_sequence = App.apc.GetMasterSequenceIncrement(true);
                item.sync_device = App.context.InstallGuid;

                if (database.Update(item) != 1)
                    database.Insert(item);
            }
        }

        public void SaveExceptionItem(user_exception item)
        {
            lock (locker)
            {
                item.sync_sequence = App.apc.GetMasterSequenceIncrement(true);
                item.sync_device = App.context.InstallGuid;

                if (database.Update(item) != 1)
                    database.Insert(item);
            }
        }

        public void SaveProfileItem(user_profile item)
        {
            lock (locker)
            {
                item.sync_sequence = App.apc.GetMasterSequenceIncrement(true);
                item.sync_device = App.context.InstallGuid;

                if (database.Update(item) != 1)
                    database.Insert(item);
            }
        }

        public int DeleteUserRecord(user_record item)
        {
            lock (locker)
            {
                // Soft delete: the row stays, but GetUserRecords skips it and the new stamp lets
                // GetUserRecordsNotSynced report it. Returns the Update count, which is 0 when no
                // row with that key exists; nothing is inserted in that case.
                item.sync_sequence = App.apc.GetMasterSequenceIncrement(true);
                item.sync_device = App.context.InstallGuid;

                item.updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
                item.original_updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
                item.deleted = true;
                return database.Update(item);
            }
        }

        public int SaveTable<T>(T item) // insert or update
        {
            lock (locker)
            {
                // item must be a BaseRecord, since the cast result is used without a null check.
                // The stamp passes false to GetMasterSequenceIncrement, unlike the Save...Item
                // methods, and sync_device is left as it is.
                var tableitem = item as BaseRecord;
                // IDF-44
                tableitem.sync_sequence = App.apc.GetMasterSequenceIncrement(false);
                tableitem.updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);

                // Update-or-insert as in SaveUserRecordItem, but created_at is set only when the
                // row is new, so an existing row keeps its creation time. The return is 0 in both
                // cases.
                if (database.Update(item) != 1)
                {
                    tableitem.created_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
                    database.Insert(item);
                }
                return 0;
            }
        }

        public int SaveTableAll<T>(List<T> items)
        {
            lock (locker)
            {
                // Bulk insert with no stamps or timestamps, so rows keep whatever sync_sequence
                // and sync_device they already carry. It only inserts and never updates, and it
                // returns 0.
                database.InsertAll(items);
                return 0;
            }
        }
    }
}
