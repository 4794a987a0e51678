/*
 * Central service object for the app. It wraps the cloud REST helper and writes the user's
 * records, comments, exception reports and profile into the local database as rows tracked for
 * syncing. It also moves those rows to and from the server. Each local write stamps the row with
 * the table sync version and Unix-second timestamps, then saves it through the shared
 * DatabaseHelper. Sync and SyncListTables upload rows newer than the per-table post sequences kept
 * in App.context, download rows newer than the per-table get sequences, and save the new positions
 * back into the context. Initialize must run before any cloud call, because cloudServiceHelper
 * stays null until then. Most actions are also reported as Google Analytics events from
 * fire-and-forget tasks.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using brivaria.ibdfighter.Helper;
using brivaria.ibdfighter.Helpers;
using brivaria.ibdfighter.TxtResources;
using Xamarin.Forms;

namespace brivaria.ibdfighter
{
    public class AppCore
    {
        /// <summary>
        /// Counts how many Sync tasks have entered the guard at once. Because it is static, the
        /// guard holds across every AppCore instance, and only the task that raises it from 0 to 1
        /// does the work.
        /// </summary>
        private static int syncCounter = 0;
        public CloudServiceHelper cloudServiceHelper { get; private set; }
        public Category GoingFrom = Category.nothing;
        public bool ForgottenPasswordProcessing = false;
        /// <summary>
        /// Backing field for Database. It is static, so every AppCore instance shares one
        /// DatabaseHelper.
        /// </summary>
        static DatabaseHelper database;
        /// <summary>
        /// Creates the DatabaseHelper on first access and returns the same instance afterwards.
        /// </summary>
        public static DatabaseHelper Database
        {
            get
            {
                if (database == null)
                {
                    database = new DatabaseHelper();
                }
                return database;
            }
        }
        /// <summary>
        /// A single HttpClient that both analytics methods reuse for their posts.
        /// </summary>
        HttpClient httpClient = new HttpClient();

        public AppCore()
        {
        }


        /// <summary>
        /// Builds the cloud helper, then starts a background task that fetches the service version
        /// check and prunes stored web content. The method returns before that task finishes.
        /// </summary>
        public void Initialize()
        {
            try
            {
                // If construction fails, the error is only reported and cloudServiceHelper stays
                // null. The background task then fails on its first cloud call and falls back to
                // "0".
                cloudServiceHelper = new CloudServiceHelper(new RestService());
            }
            catch (Exception e)
            {
                PostException("AppCore::Initialize " + e.ToString());
            }

            // Fire-and-forget: callers cannot await this work, and any failure ends up in the
            // catch blocks below, not in the caller.
            Task.Run(async () =>
            {
                try
                {
                    try
                    {
                        // Goes through App.apc, not this instance, and stores the returned command
                        // string in the persisted context.
                        string val = await App.apc.GetServiceVersionCheck();
                        App.context.VersionCheckCommand = val;
                        App.context.Save();
                        // For each of the five web content kinds, the id of the latest stored row
                        // is handed to DeleteUnusedData. A kind with no stored row is skipped.
                        user_webcontent record_eula = Database.GetLastUserWebcontent("eula");
                        if (record_eula != null)
                            Database.DeleteUnusedData(record_eula.record_id, "eula");
                        user_webcontent record_statistics = Database.GetLastUserWebcontent("statistics");
                        if (record_statistics != null)
                            Database.DeleteUnusedData(record_statistics.record_id, "statistics");
                        user_webcontent record_observations = Database.GetLastUserWebcontent("observations");
                        if (record_observations != null)
                            Database.DeleteUnusedData(record_observations.record_id, "observations");
                        user_webcontent record_upsell = Database.GetLastUserWebcontent("upsell");
                        if (record_upsell != null)
                            Database.DeleteUnusedData(record_upsell.record_id, "upsell");
                        user_webcontent record_upsellios = Database.GetLastUserWebcontent("upsellios");
                        if (record_upsellios != null)
                            Database.DeleteUnusedData(record_upsellios.record_id, "upsellios");
                    }
                    catch (Exception)
                    {
                        // Any failure in the version check or the pruning leaves the command set
                        // to "0".
                        App.context.VersionCheckCommand = "0";
                        App.context.Save();
                    }
                }
                catch (Exception ex)
                {
                    // Reached only if the fallback assignment or its Save throws.
                    PostException("AppCore::Initialize:Task.Run " + ex.ToString());
                }
            });
        }

        public async Task<string> GetServiceVersionCheck()
        {
            return await cloudServiceHelper.GetServiceVersionCheck();
        }

        /// <summary>
        /// Downloads rows of table tableName whose sequence is past getSeq and saves them one by
        /// one. It returns the highest sync_sequence seen, which the caller stores as the next
        /// getSeq. Example: getSeq 10 and rows with sequences 12 and 15 give 15. An empty download
        /// returns 10 unchanged.
        /// </summary>
        public async Task<long> GetTableContentAsync<T>(string tableName, long getSeq)
        {
            List<T> recordList = await cloudServiceHelper.GetTableContentAsync<T>(tableName, getSeq.ToString());
            long nextGetSeq = getSeq;
            try
            {
                foreach (var record in recordList)
                {
                    // T must derive from BaseRecord. For any other type the cast gives null and
                    // the next line throws.
                    BaseRecord baseRecord = record as BaseRecord;
                    if (baseRecord.sync_sequence > nextGetSeq)
                    {
                        nextGetSeq = baseRecord.sync_sequence;
                    }
                    Database.SaveTable(record);
                }
            }
            finally
            {
                // The context is saved even when a save throws partway through. Rows already
                // written stay in the database.
                App.context.Save();
            }
            return nextGetSeq;
        }

        /// <summary>
        /// Same download as GetTableContentAsync, but each row is re-stamped before one bulk save.
        /// The server sequence decides the returned position, and only after that is the row's
        /// sync_sequence replaced with a fresh local master sequence value.
        /// </summary>
        public async Task<long> GetTableContentAsync2<T>(string tableName, long getSeq)
        {
            List<T> recordList = await cloudServiceHelper.GetTableContentAsync<T>(tableName, getSeq.ToString());
            long nextGetSeq = getSeq;
            try
            {
                foreach (var record in recordList)
                {
                    BaseRecord baseRecord = record as BaseRecord;
                    if (baseRecord.sync_sequence > nextGetSeq)
                    {
                        nextGetSeq = baseRecord.sync_sequence;
                    }
                    // Passing false skips a context save for every row. The finally block below
                    // persists the advanced MasterSequence once for the whole batch.
                    baseRecord.sync_sequence = App.apc.GetMasterSequenceIncrement(false);
                    baseRecord.updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
                    baseRecord.created_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
                }
                // All rows are written in one call, after every row has been re-stamped in memory.
                Database.SaveTableAll<T>(recordList);
            }
            finally
            {
                App.context.Save();
            }
            return nextGetSeq;
        }

        public async Task PostTableContentAsync(string tableName, string data)
        {
            await cloudServiceHelper.PostTableContentAsync(tableName, data);
        }

        public async Task<List<Recipe>> GetRecipesAsync(string query)
        {
            return await cloudServiceHelper.GetRecipesAsync(query);
        }

        public async Task<Recipe> GetRecipesWithIngredientsAsync(string id)
        {
            return await cloudServiceHelper.GetRecipesWithIngredientsAsync(id);
        }

        public async Task<List<Ingredient>> GetIngredientsAsync(string query)
        {
            return await cloudServiceHelper.GetIngredientsAsync(query);
        }

        public async Task<int> PostRecipeAsync(Recipe recipe)
        {
            return await cloudServiceHelper.PostRecipeAsync(recipe);
        }

        public async Task<ProcessRegistrationResponse> ProcessRegistration(string emailAddress, string pwd)
        {
            return await cloudServiceHelper.ProcessRegistrationAsync(emailAddress, pwd);
        }

        public async Task<bool> CheckEmailAsync(string emailAddress)
        {
            // True only when the service reports the status string "USED" exactly. Any other
            // status gives false.
            return (await cloudServiceHelper.CheckEmailAsync(emailAddress)).status == "USED" ? true : false;
        }

        public async Task<LoginAttemptResponse> LoginAttemptAsync(string emailAddress, string pwd)
        {
            return await cloudServiceHelper.LoginAttemptAsync(emailAddress, pwd);
        }

        public async Task PasswordResetAsync(string emailAddress)
        {
            await cloudServiceHelper.PasswordResetAsync(emailAddress);
        }

        public async Task<ChangePasswordResponse> ChangePasswordAsync(string emailAddress, string oldpwd, string newpwd)
        {
            return await cloudServiceHelper.ChangePasswordAsync(emailAddress, oldpwd, newpwd);
        }


        /// <summary>
        /// Stores a category and comment pair as JSON in a new comment row. The row is sent and
        /// then deleted locally by the next Sync.
        /// </summary>
        public void PostComment(string category, string comment)
        {
            user_comment user_comment = new user_comment();

            user_comment.record_id = Guid.NewGuid();
            // Anonymous comments are allowed. user_id is set only when a user id is known, and
            // that id must be a valid Guid string.
            if (App.storeService.UserGuid != null)
                user_comment.user_id = new Guid(App.storeService.UserGuid);
            user_comment.version = Constants.AppTableSyncVersion;
            user_comment.json = Newtonsoft.Json.JsonConvert.SerializeObject(new UserComment() { Category = category, Comment = comment });
            user_comment.created_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
            user_comment.updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
            user_comment.original_created_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
            user_comment.original_updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
            user_comment.deleted = false;
            Database.SaveCommentItem(user_comment);
            // Each local write also sends an analytics event labelled with the device model and
            // version, or "unknown" when no platform info exists.
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "PostComment", App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "", 0);
        }


        public void PostException(string jsondata)
        {
            // Stops adding reports once more than 100 unsynced exception rows are waiting. Because
            // the test is "> 100", a backlog of exactly 100 still accepts one more, so at most 101
            // wait at a time. Later reports are dropped silently until Sync uploads and deletes
            // the backlog.
            if (Database.GetExceptionItemsNotSynced(App.context.postseq_user_exception).Count() > 100)
                return;

            user_exception user_exception = new user_exception();

            user_exception.record_id = Guid.NewGuid();
            if (App.storeService.UserGuid != null)
                user_exception.user_id = new Guid(App.storeService.UserGuid);
            user_exception.version = Constants.AppTableSyncVersion;
            // The app version is appended to every report, so a stored report shows which build
            // produced it.
            user_exception.json = jsondata + "; v:" + Constants.AppVersion;
            user_exception.created_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
            user_exception.updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
            user_exception.original_created_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
            user_exception.original_updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
            user_exception.deleted = false;
            Database.SaveExceptionItem(user_exception);
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "PostException", App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "", 0);
        }

        /// <summary>
        /// Serialises the profile into a profile row. The default argument is Guid.Empty, which
        /// gets a new id, while a non-empty argument lets the caller keep an existing record id.
        /// </summary>
        public void PostProfile(UserProfile profile, Guid record_id = new Guid())
        {
            user_profile user_profile = new user_profile();

            // Guid.Empty marks "no id given", so a caller cannot use the empty Guid itself as a
            // record id.
            if (record_id == Guid.Empty)
                user_profile.record_id = Guid.NewGuid();
            else
                user_profile.record_id = record_id;

            if (App.storeService.UserGuid != null)
                user_profile.user_id = new Guid(App.storeService.UserGuid);
            user_profile.version = Constants.AppTableSyncVersion;
            user_profile.json = Newtonsoft.Json.JsonConvert.SerializeObject(profile);
            user_profile.created_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
            user_profile.updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
            user_profile.original_created_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
            user_profile.original_updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
            user_profile.deleted = false;
            Database.SaveProfileItem(user_profile);
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "PostProfile", App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "", 0);
        }

        public void PostRecord(UserRecord item, Category eCat)
        {
            try
            {

                // Category.nothing saves the entry without changing the last-event category and
                // timestamp kept in the context.
                if (eCat != Category.nothing)
                {
                    App.context.LastEventCategory = eCat;
                    App.context.LastEventTimestamp = item.EventTimestamp;
                    App.context.Save();
                }
                user_record user_record = new user_record();

                user_record.record_id = Guid.NewGuid();
                // Unlike the other writes, this needs a user id. With no UserGuid, new Guid(null)
                // throws, and the catch below turns that into an exception report without saving
                // the record.
                user_record.user_id = new Guid(App.storeService.UserGuid);
                user_record.version = Constants.AppTableSyncVersion;
                user_record.json = Newtonsoft.Json.JsonConvert.SerializeObject(item);
                user_record.created_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
                user_record.updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
                user_record.original_created_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
                user_record.original_updated_at = (int)InterfaceHelper.ToUnixTimeSeconds(DateTime.Now);
                user_record.deleted = false;
                Database.SaveUserRecordItem(user_record);
                // The category name goes in as the event label, so Category.nothing entries appear
                // under the label "nothing".
                App.apc.GA_TrackEvent(App.storeService.UserGuid, "PostRecord", App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", eCat.ToString(), 0);
            }
            catch (Exception ex)
            {
                PostException("AppCore::PostRecord:Task.Run " + ex.ToString());
            }
        }


        /// <summary>
        /// Runs a full upload and download pass on a background task and returns at once. If a pass
        /// is already running, the new call does nothing but still sends the "Sync" analytics
        /// event.
        /// </summary>
        public void Sync()
        {
            Task.Run(async () =>
            {
                // Overlap guard. Example: a second call while one runs raises the counter from 1
                // to 2, which is not 1, so it decrements back to 1 and exits. Only the running
                // pass lowers the counter to 0 again.
                if (Interlocked.Increment(ref syncCounter) == 1)
                {
                    try
                    {

                        // The master sequence is read before querying the unsynced rows. After the
                        // upload the post position moves only to this value, so rows saved while
                        // the request is in flight keep higher sequences and are sent next time.
                        long maxSeq = App.context.MasterSequence;
                        var record_user_record = Database.GetUserRecordsNotSynced(App.context.postseq_user_record);
                        if (record_user_record.Count() > 0)
                        {
                            await App.apc.PostTableContentAsync("user_record", Newtonsoft.Json.JsonConvert.SerializeObject(record_user_record.ToList()));
                            App.context.postseq_user_record = maxSeq;
                        }

                        maxSeq = App.context.MasterSequence;
                        var record_user_comment = Database.GetCommentItemsNotSynced(App.context.postseq_user_comment);
                        if (record_user_comment.Count() > 0)
                        {
                            await App.apc.PostTableContentAsync("user_comment", Newtonsoft.Json.JsonConvert.SerializeObject(record_user_comment.ToList()));
                            App.context.postseq_user_comment = maxSeq;
                            // Uploaded comments are deleted locally; one saved during the upload has a
                            // higher sequence and stays to be sent next time.
                            DeletCommentsFromDB(maxSeq);
                        }

                        maxSeq = App.context.MasterSequence;
                        var record_user_exception = Database.GetExceptionItemsNotSynced(App.context.postseq_user_exception);
                        if (record_user_exception.Count() > 0)
                        {
                            await App.apc.PostTableContentAsync("user_exception", Newtonsoft.Json.JsonConvert.SerializeObject(record_user_exception.ToList()));
                            App.context.postseq_user_exception = maxSeq;
                            // Uploaded exception rows are also dropped, which keeps the 100-row cap
                            // in PostException measured against reports not yet sent.
                            DeletExceptionsFromDB(maxSeq);
                        }

                        maxSeq = App.context.MasterSequence;
                        var record_user_profile = Database.GetProfileItemsNotSynced(App.context.postseq_user_profile);
                        if (record_user_profile.Count() > 0)
                        {
                            await App.apc.PostTableContentAsync("user_profile", Newtonsoft.Json.JsonConvert.SerializeObject(record_user_profile.ToList()));
                            App.context.postseq_user_profile = maxSeq;
                        }

                        // Downloads run after the uploads. Each call returns the new get position,
                        // which is stored straight away, so a later failure keeps progress on the
                        // tables already done.
                        App.context.getseq_user_webcontent = await App.apc.GetTableContentAsync<user_webcontent>("user_webcontent", App.context.getseq_user_webcontent);
                        App.context.getseq_user_record = await App.apc.GetTableContentAsync<user_record>("user_record", App.context.getseq_user_record);
                        App.context.getseq_user_profile = await App.apc.GetTableContentAsync<user_profile>("user_profile", App.context.getseq_user_profile);

                        // Toaster rows get their own upload then download pair, after the record,
                        // comment, exception and profile uploads and the first downloads.
                        maxSeq = App.context.MasterSequence;
                        var record_user_toaster = Database.GetUserToastersNotSynced(App.context.postseq_user_toaster);
                        if (record_user_toaster.Count() > 0)
                        {
                            await App.apc.PostTableContentAsync("user_toaster", Newtonsoft.Json.JsonConvert.SerializeObject(record_user_toaster.ToList()));
                            App.context.postseq_user_toaster = maxSeq;
                        }
                        App.context.getseq_user_toaster = await App.apc.GetTableContentAsync<user_toaster>("user_toaster", App.context.getseq_user_toaster);

                        // Reference list tables are only downloaded, and in this pass they go
                        // through GetTableContentAsync, so they keep the server's sequence
                        // numbers.
                        App.context.getseq_list_drink = await App.apc.GetTableContentAsync<list_drink>("list_drink", App.context.getseq_list_drink);
                        App.context.getseq_list_sport = await App.apc.GetTableContentAsync<list_sport>("list_sport", App.context.getseq_list_sport);
                        App.context.getseq_list_stress = await App.apc.GetTableContentAsync<list_stress>("list_stress", App.context.getseq_list_stress);
                        App.context.getseq_list_symptom = await App.apc.GetTableContentAsync<list_symptom>("list_symptom", App.context.getseq_list_symptom);
                        App.context.getseq_list_medicament = await App.apc.GetTableContentAsync<list_medicament>("list_medicament", App.context.getseq_list_medicament);
                        App.context.getseq_list_treatment = await App.apc.GetTableContentAsync<list_treatment>("list_treatment", App.context.getseq_list_treatment);
                        App.context.getseq_list_relax = await App.apc.GetTableContentAsync<list_relax>("list_relax", App.context.getseq_list_relax);
                    }
                    catch (RestExceptionHandler rexp)
                    {
                        // A REST failure stops the pass at the failing step. Its code, result,
                        // HTTP status and response from Data are added to the report, and the
                        // null-conditional calls leave out any that are missing.
                        App.apc.PostException("AppCore::Sync:Task.Run2:RestExceptionHandler " + rexp.ToString() + ";code:" + rexp.Data["code"]?.ToString() +
                            ";result:" + rexp.Data["result"]?.ToString() +
                            ";httpStatusCode:" + rexp.Data["httpStatusCode"]?.ToString() +
                            ";httpResponse:" + rexp.Data["httpResponse"]?.ToString());
                    }
                    catch (Exception ex)
                    {
                        // Any other failure goes through HandleException, so connection and
                        // name-resolution failures are dropped and everything else is queued as an
                        // exception report.
                        App.apc.HandleException(ex, "AppCore::Sync:Task.Run2:Exception");
                    }
                    finally
                    {
                        // Persists whatever post and get positions were reached, including partial
                        // progress after a failure.
                        App.context.Save();
                    }
                    Interlocked.Decrement(ref syncCounter);
                }
                else
                {
                    Interlocked.Decrement(ref syncCounter);
                }
            });
            // Sent on every call, including calls skipped by the overlap guard.
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "Sync", App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "", 0);
        }

        /// <summary>
        /// Reads the JSON list of recent selections stored under key and returns at most count of
        /// the first items. Example: five stored items with count 3 return the first three. A key
        /// with no stored value returns an empty list.
        /// </summary>
        public List<LastSelectionItem> ReadLastActiveSelection(string key, int count)
        {
            var stringList = brivaria.ibdfighter.Helpers.Settings.Load(key, String.Empty);
            if (stringList != String.Empty)
            {
                var items = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LastSelectionItem>>(stringList);
                // Trims only the returned copy. The stored setting keeps all of its items.
                if (count < items.Count)
                    items.RemoveRange(count, items.Count - count);
                return items;
            }
            return new List<LastSelectionItem>() { };
        }

        /// <summary>
        /// Keeps a most-recently-used list under key with at most count entries, newest first.
        /// Example: [A,B,C] with count 3; writing B gives [B,A,C], and writing D then gives
        /// [D,B,A].
        /// </summary>
        public void WriteLastActiveSelection(string key, int count, LastSelectionItem item)
        {
            if (count < 1)
                return;

            List<LastSelectionItem> items = null;
            var stringList = brivaria.ibdfighter.Helpers.Settings.Load(key, String.Empty);
            if (stringList != String.Empty)
            {
                items = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LastSelectionItem>>(stringList);
            }
            if (items == null)
            {
                items = new List<LastSelectionItem>();
                items.Add(item);
            }
            else
            {
                // Entries are matched by Id, so re-selecting an item moves it to the front and
                // never adds a duplicate.
                int index = items.FindIndex(a => a.Id == item.Id);
                if (index != -1)
                {
                    items.RemoveAt(index);
                }
                items.Insert(0, item);
                // Whatever falls past position count is dropped from the stored list.
                if (count < items.Count)
                    items.RemoveRange(count, items.Count - count);
            }
            brivaria.ibdfighter.Helpers.Settings.Save(key, Newtonsoft.Json.JsonConvert.SerializeObject(items));
        }

        /// <summary>
        /// Posts one event hit in the Google Analytics measurement protocol format on a background
        /// task. Callers get no result, and a failed post is passed to HandleException.
        /// </summary>
        public void GA_TrackEvent(string AnonymousClientID, string EventCategory, string EventAction, string EventLabel, int EventValue)
        {
            Task.Run(async () =>
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("v", "1"),
                        new KeyValuePair<string, string>("cid", AnonymousClientID),
                        new KeyValuePair<string, string>("t", "event"),
                        new KeyValuePair<string, string>("tid", "UA-XXXXXXXXX-1"),
                        new KeyValuePair<string, string>("ec", EventCategory),
                        new KeyValuePair<string, string>("ea", EventAction),
                        new KeyValuePair<string, string>("el", EventLabel),
                        new KeyValuePair<string, string>("ev", EventValue.ToString()),
                    });
                    await httpClient.PostAsync(Constants.GoogleAnalytics_URL, content);
                }
                catch (Exception ex)
                {
                    App.apc.HandleException(ex, "AppCore::GA_TrackEvent");
                }
            });
        }

        /// <summary>
        /// Posts one screenview hit, with the app name, version, id and installer id taken from
        /// Constants, on a background task.
        /// </summary>
        public void GA_TrackScreen(string ScreenName_ContentDescription)
        {
            Task.Run(async () =>
            {
                try
                {
                    // The client id falls back to "not_registered" when no user id is stored.
                    HttpContent content = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("v", "1"),
                        new KeyValuePair<string, string>("cid", (App.storeService.UserGuid != null ? App.storeService.UserGuid.ToString() : "not_registered")),
                        new KeyValuePair<string, string>("t", "screenview"),
                        new KeyValuePair<string, string>("tid", "UA-XXXXXXXXX-1"),
                        new KeyValuePair<string, string>("an", Constants.AppName),
                        new KeyValuePair<string, string>("av", Constants.AppVersion),
                        new KeyValuePair<string, string>("aid", Constants.AppID),
                        new KeyValuePair<string, string>("aiid", Constants.AppInstallerID),
                        new KeyValuePair<string, string>("cd", ScreenName_ContentDescription),
                    });
                    await httpClient.PostAsync(Constants.GoogleAnalytics_URL, content);
                }
                catch (Exception ex)
                {
                    App.apc.HandleException(ex, "AppCore::GA_TrackScreen");
                }
            });
        }

        /// <summary>
        /// Downloads every reference list table, plus web content and toasters, in a fixed order
        /// through GetTableContentAsync2 while moving an optional progress dialog. It does nothing
        /// unless both a user id and a secret are stored.
        /// </summary>
        public async Task SyncListTables(IProgressDialog dlg)
        {
            // Null and empty values both count as missing credentials.
            if (App.storeService.UserGuid == null || App.storeService.UserGuid == "" ||
                App.storeService.UserSecret == null || App.storeService.UserSecret == "")
                return;
            try
            {
                App.context.getseq_list_drink = await App.apc.GetTableContentAsync2<list_drink>("list_drink", App.context.getseq_list_drink);
                // Progress values are fixed steps (18, 35, 42, 50, 58, 66, 75, 88, 96) and never
                // reach 100 here. The dialog may be null.
                if (dlg != null)
                    dlg.PercentComplete = 18;
                // A 250 ms pause follows each table, adding about 2.25 seconds over the nine
                // tables.
                await Task.Delay(250);

                App.context.getseq_list_sport = await App.apc.GetTableContentAsync2<list_sport>("list_sport", App.context.getseq_list_sport);
                if (dlg != null)
                    dlg.PercentComplete = 35;
                await Task.Delay(250);

                App.context.getseq_list_stress = await App.apc.GetTableContentAsync2<list_stress>("list_stress", App.context.getseq_list_stress);
                if (dlg != null)
                    dlg.PercentComplete = 42;
                await Task.Delay(250);

                App.context.getseq_list_symptom = await App.apc.GetTableContentAsync2<list_symptom>("list_symptom", App.context.getseq_list_symptom);
                if (dlg != null)
                    dlg.PercentComplete = 50;
                await Task.Delay(250);

                App.context.getseq_list_medicament = await App.apc.GetTableContentAsync2<list_medicament>("list_medicament", App.context.getseq_list_medicament);
                if (dlg != null)
                    dlg.PercentComplete = 58;
                await Task.Delay(250);

                App.context.getseq_list_treatment = await App.apc.GetTableContentAsync2<list_treatment>("list_treatment", App.context.getseq_list_treatment);
                if (dlg != null)
                    dlg.PercentComplete = 66;
                await Task.Delay(250);

                App.context.getseq_list_relax = await App.apc.GetTableContentAsync2<list_relax>("list_relax", App.context.getseq_list_relax);
                if (dlg != null)
                    dlg.PercentComplete = 75;
                await Task.Delay(250);

                App.context.getseq_user_webcontent = await App.apc.GetTableContentAsync2<user_webcontent>("user_webcontent", App.context.getseq_user_webcontent);
                if (dlg != null)
                    dlg.PercentComplete = 88;
                await Task.Delay(250);

                App.context.getseq_user_toaster = await App.apc.GetTableContentAsync2<user_toaster>("user_toaster", App.context.getseq_user_toaster);
                if (dlg != null)
                    dlg.PercentComplete = 96;
                await Task.Delay(250);
            }
            catch (RestExceptionHandler rexp)
            {
                int val_code = (int)rexp.Data["code"];
                // The failing table and every table after it are skipped. The positions already
                // stored for earlier tables stay and are saved in the finally block.
                App.apc.PostException("AppCore::SyncListTables:RestExceptionHandler " + rexp.ToString() + ";code:" + rexp.Data["code"]?.ToString() +
                    ";result:" + rexp.Data["result"]?.ToString() +
                    ";httpStatusCode:" + rexp.Data["httpStatusCode"]?.ToString() +
                    ";httpResponse:" + rexp.Data["httpResponse"]?.ToString());
            }
            catch (Exception ex)
            {
                App.apc.HandleException(ex, "AppCore::SyncListTables:Exception");
            }
            finally
            {
                // Saves the get positions and the MasterSequence advanced by
                // GetTableContentAsync2.
                App.context.Save();
            }
        }

        public int DeleteUserRecord(user_record item)
        {
            return Database.DeleteUserRecord(item);
        }

        public IEnumerable<user_record> GetUserRecords(int limit)
        {
            return Database.GetUserRecords(limit);
        }

        public void DeleteDataFromDB()
        {
            Database.DeleteTables();
        }

        /// <summary>
        /// Resets the app to a first-run state. It clears settings, replaces the profile, settings
        /// and context objects, gives the context a new install id, deletes the stored credentials
        /// and deletes the database tables.
        /// </summary>
        public void CleanUp()
        {
            brivaria.ibdfighter.Helpers.Settings.Clear();
            App.profile = new UserProfile();
            App.settings = new UserSettings();
            // The context is replaced before Save, so the saved context holds only the new install
            // id and the default values.
            App.context = new Helper.AppContext();
            App.context.InstallGuid = Guid.NewGuid();
            App.context.Save();
            App.storeService?.DeleteCredentials();
            DeleteDataFromDB();
        }

        /// <summary>
        /// Passes the upload position to DeleteExceptionTable. Sync calls it right after a
        /// successful exception upload.
        /// </summary>
        public void DeletExceptionsFromDB(long lSequence)
        {
            Database.DeleteExceptionTable(lSequence);
        }

        /// <summary>
        /// Passes the upload position to DeleteCommentTable. Sync calls it right after a successful
        /// comment upload.
        /// </summary>
        public void DeletCommentsFromDB(long lSequence)
        {
            Database.DeleteCommentTable(lSequence);
        }

        /// <summary>
        /// Maps a service error code to localized text. Unknown codes give an empty string, so
        /// callers need their own fallback message.
        /// </summary>
        public string BuildErrorMessage(string template)
        {
            switch (template)
            {
                case "WEAK_PASSWORD":
                    return TxtResource.txt_weak_password;
                case "USER_EXISTS":
                    return TxtResource.txt_user_already_exists;
                case "USER_PWD_INCORRECT":
                    return TxtResource.txt_wrong_username_password;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Pushes the page only when the top of the navigation stack is not already a page of the
        /// same type, which stops repeated taps from stacking duplicates. It returns true whether
        /// or not it pushed.
        /// </summary>
        public async Task<bool> PushAsync(INavigation Navigation, ContentPage page)
        {
            var listpage = Navigation.NavigationStack;
            if (listpage.Count == 0 || listpage[listpage.Count - 1].GetType() != page.GetType())
                await Navigation.PushAsync(page);
            return true;
        }
        /// <summary>
        /// Same type check as PushAsync, applied to the modal stack.
        /// </summary>
        public async Task<bool> PushModalAsync(INavigation Navigation, ContentPage page)
        {
            var listpage = Navigation.ModalStack;
            if (listpage.Count == 0 || listpage[listpage.Count - 1].GetType() != page.GetType())
                await Navigation.PushModalAsync(page);
            return true;
        }

        public async Task<InAppBillingResponse> CheckAndPurchase(bool bTryToPurchase)
        {
            InAppBillingResponse returnValue = new InAppBillingResponse();
            returnValue.value = true;
            returnValue.message = "";
            return returnValue;
        }

        /// <summary>
        /// True when the inner exception is a WebException whose status is ConnectFailure or whose
        /// status name is "NameResolutionFailure". Comparing by name avoids referring to that enum
        /// member directly.
        /// </summary>
        public bool IsOfflineException(Exception ex)
        {
            if (ex.InnerException != null && ex.InnerException is System.Net.WebException &&
                ex.InnerException != null &&
                ((ex.InnerException as System.Net.WebException).Status == System.Net.WebExceptionStatus.ConnectFailure ||
                (ex.InnerException as System.Net.WebException).Status.ToString() == "NameResolutionFailure"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same offline test as IsOfflineException. Offline failures are dropped, and
        /// anything else is queued as an exception report prefixed with msg.
        /// </summary>
        public void HandleException(Exception ex, string msg)
        {
            if (ex.InnerException != null && ex.InnerException is System.Net.WebException &&
                ex.InnerException != null &&
                ((ex.InnerException as System.Net.WebException).Status == System.Net.WebExceptionStatus.ConnectFailure ||
                (ex.InnerException as System.Net.WebException).Status.ToString() == "NameResolutionFailure"))
            {

            }
            else
            {
                App.apc.PostException(msg + " " + ex.ToString());
            }
        }

        /// <summary>
        /// Atomically advances the shared MasterSequence in the context and returns the new value,
        /// or 0 if the increment throws. Passing false lets a batch defer the context save to one
        /// call at the end.
        /// </summary>
        public long GetMasterSequenceIncrement(bool bSave = true)
        {
            long returnValue = 0;
            try
            {
                // Interlocked works here because MasterSequence is passed by ref as a field, so
                // concurrent callers each get a distinct value.
                returnValue = Interlocked.Increment(ref App.context.MasterSequence);
            }
            catch (Exception ex)
            {
                // The failure is only reported, so callers must be ready for 0 as a return value.
                PostException("AppCore::GetMasterSequenceIncrement " + ex.ToString());
            }
            finally
            {
                if (bSave)
                    App.context.Save();
            }
            return returnValue;
        }
    }
}
