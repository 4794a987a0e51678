/*
 * Holds the small data classes the app persists or exchanges as JSON, plus Unix-time helpers.
 * UserProfile, UserSettings and AppContext follow one pattern. Newtonsoft deserializes a whole new
 * instance, and Load then copies its members one by one onto the live object. UserSettings and
 * AppContext each read and write one string slot in Settings. UserProfile.Load takes its JSON from
 * the caller instead. Every Load and Save catches its own exceptions and reports them through
 * App.apc.PostException, so callers never see a throw. LastSelectionItem, Toaster and
 * ToasterCommandResponse only carry values, apart from the formatting in FullText.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using brivaria.ibdfighter.Helpers;

namespace brivaria.ibdfighter.Helper
{

    /// <summary>
    /// Converted Unit
    /// </summary>
	public class ConvUnit
	{
		/// <summary>
		/// Public fields, not properties. The empty constructor leaves Value at 0 and Text at null
		/// until a caller fills them.
		/// </summary>
		public double Value;
		public string Text;
		public ConvUnit()
		{}
	}

    /// <summary>
    /// LastSelectionItem
    /// </summary>
    public class LastSelectionItem
    {
        public int Id   { get; set; }
        public string Text  { get; set; }
        public int Amount   { get; set; }
        public string Measure   { get; set; }
        /// <summary>
        /// Read-only and built on each access from the three other members, so it always reflects
        /// their current values.
        /// </summary>
        public string FullText
        {
            get
            {
                // With Amount 0 the Measure is dropped even if set. With Text "Rice", Amount 200
                // and Measure "g" the result is "Rice 200 g". A negative Amount still takes the
                // long form because only zero is tested.
                if (Amount != 0 )
                    return string.Format("{0} {1} {2}", Text, Amount, Measure);
                else
                    return Text;
            }
        }

    }

    /// <summary>
    /// InterfaceHelper wraps the unusal stuff
    /// </summary>
    class InterfaceHelper
    {

        /// <summary>
        /// convert timestamp to unix time
        /// </summary>
        public static long ToUnixTimeSeconds(DateTimeOffset datetime)
        {
            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // ToUniversalTime removes the offset first, so 1970-01-01T02:00:00+02:00 and midnight
            // UTC of that day both give a difference of zero.
            TimeSpan diff = datetime.ToUniversalTime() - date;
            // The cast truncates toward zero, so 90.7 seconds after the epoch becomes 90 and
            // sub-second precision is lost.
            return (long)diff.TotalSeconds;
        }

        /// <summary>
        /// Convert unix time to timestamp
        /// </summary>
        public static DateTimeOffset FromUnixTimeSeconds(long seconds)
        {
            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan diff = TimeSpan.FromSeconds(seconds);
            // The instant is kept but the result carries the device's local offset. Passing 0
            // yields midnight UTC on 1970-01-01 expressed in local time, not a +00:00 value.
            return (DateTimeOffset)date.Add(diff).ToLocalTime();
        }
    }

    /// <summary>
    /// User profile
    /// </summary>
	public class UserProfile
	{
		public int Disease { get; set; }
		public string OtherDisease { get; set; }
		public int Gender { get; set; }
		/// <summary>
		/// Seconds since the Unix epoch, the scale InterfaceHelper converts to and from, held here
		/// in an int rather than a long.
		/// </summary>
		public int DateBirth { get; set; }
		public double Weight { get; set; }
		public double Height { get; set; }
        public int Treatment { get; set; }
		public Units AppUnits { get; set; }

		/// <summary>
		/// OtherDisease is not set here and stays null. AppUnits starts as Metric, so Weight and
		/// Height defaults are on that scale.
		/// </summary>
		public UserProfile()
		{
			Disease = 0;
			Gender = 0;
			DateBirth = 347155200; //that's an adult, 01/01/1981, unix format
			Weight = 70.0;
			Height = 170.0;
            Treatment = 0;
			AppUnits = Units.Metric;
		}

        /// <summary>
        /// load directly from Json
        /// </summary>
        public void Load(string json)
        {
            try
            {
                // The deserializer builds up through this class's constructor, so keys absent from
                // the JSON arrive as constructor defaults and the copies below overwrite current
                // values with them. If json deserializes to null, reading up.Disease throws before
                // any assignment, leaving this instance unchanged.
                var up = JsonConvert.DeserializeObject<UserProfile>(json);
                Disease = up.Disease;
                OtherDisease = up.OtherDisease;
                Gender = up.Gender;
                DateBirth = up.DateBirth;
                Weight = up.Weight;
                Height = up.Height;
                Treatment = up.Treatment;
                AppUnits = up.AppUnits;
            }
            catch (Exception ex)
            {
                // The exception is swallowed after posting, so a failed load silently keeps the
                // previous values.
                App.apc.PostException("UserProfile::Load:Exception " + ex.ToString());
            }
        }
	}

    /// <summary>
    /// User settings
    /// </summary>
    public class UserSettings
    {
        public int HistoryLevel { get; set; }
        public bool LastEntryNotif { get; set; }
        public bool InactivityNotif { get; set; }
        public bool ShowToasters { get; set; }

        /// <summary>
        /// These defaults stand whenever no settings have been stored, because Load skips its copy
        /// on an empty store.
        /// </summary>
        public UserSettings()
        {
            HistoryLevel = 4; //default it four weeks, 0=unlimited
            LastEntryNotif = true;
            InactivityNotif = false;
            ShowToasters = true;
        }

        /// <summary>
        /// Load an instance directly from Json
        /// </summary>
        public void Load()
        {
            try
            {
                // An empty store, including the state right after Settings.Clear, keeps the
                // current values rather than raising a deserialization error.
                if (Settings.ApplicationSettings != string.Empty)
                {
                    // As in UserProfile.Load, members missing from the stored JSON come back as
                    // constructor defaults and replace the current values.
                    var us = JsonConvert.DeserializeObject<UserSettings>(Settings.ApplicationSettings);
                    HistoryLevel = us.HistoryLevel;
                    LastEntryNotif = us.LastEntryNotif;
                    InactivityNotif = us.InactivityNotif;
                    ShowToasters = us.ShowToasters;
                }
            }
            catch (Exception ex)
            {
                App.apc.PostException("UserSettings::Load:Exception " + ex.ToString());
            }
        }

        /// <summary>
        /// Save member variable states into Json
        /// </summary>
        public void Save()
        {
            try
            {
                // Serializes all four public properties into the same slot Load reads, so Save
                // followed by Load reproduces the values.
                Settings.ApplicationSettings = JsonConvert.SerializeObject(this);
            }
            catch (Exception ex)
            {
                App.apc.PostException("UserSettings::Save:Exception " + ex.ToString());
            }

        }
    }


    /// <summary>
    /// App context, needed to dela with web posts
    /// </summary>
    public class AppContext
    {
        public Guid InstallGuid { get; set; }
        public int LaunchCount { get; set; }
        public string VersionCheckCommand { get; set; }
        public Category LastEventCategory { get; set; } //just to remember
        public long LastEventTimestamp { get; set; }    //just to remember
        public EventType ToiletDefaultEventType { get; set; }
        public EventType StressDefaultEventType { get; set; }
        public EventType SymptomDefaultEventType { get; set; }
        public EventType MedicinessDefaultEventType { get; set; }
        public EventType FoodDefaultEventType { get; set; }
        public EventType DrinkDefaultEventType { get; set; }
        public EventType CigaretteDefaultEventType { get; set; }
        public EventType SleepDefaultEventType { get; set; }
        public EventType WeightDefaultEventType { get; set; }
        public EventType SportDefaultEventType { get; set; }
        public EventType MoodDefaultEventType { get; set; }
        public EventType RelaxDefaultEventType { get; set; }

        /// <summary>
        /// A public field rather than a property; Newtonsoft includes public fields by default, so
        /// it is saved and restored with the properties.
        /// </summary>
        public long MasterSequence; //holds the mastersequnce number to send to server
        public long postseq_user_comment { get; set; }   //post sequence numbers for each kind of object
        public long postseq_user_exception { get; set; }  //post
        public long postseq_user_profile { get; set; }   //post
        public long postseq_user_record { get; set; }    //post
        public long postseq_user_toaster { get; set; }   //post
        public long postseq_user_webcontent { get; set; }    //post
        public long postseq_list_drink { get; set; } //post
        public long postseq_list_sport { get; set; } //post
        public long postseq_list_stress { get; set; }    //post
        public long postseq_list_symptom { get; set; }   //post
        public long postseq_list_medicament { get; set; }    //post
        public long postseq_list_treatment { get; set; } //post
        public long postseq_list_relax { get; set; }     //post
        public long getseq_user_comment { get; set; }//get
        public long getseq_user_exception { get; set; }  //get
        public long getseq_user_profile { get; set; }//get
        public long getseq_user_record { get; set; }//get
        public long getseq_user_toaster { get; set; }//get
        public long getseq_user_webcontent { get; set; }//get
        public long getseq_list_drink { get; set; }//get
        public long getseq_list_sport { get; set; }//get
        public long getseq_list_stress { get; set; }//get
        public long getseq_list_symptom { get; set; }//get
        public long getseq_list_medicament { get; set; }//get
        public long getseq_list_treatment { get; set; }//get
        public long getseq_list_relax { get; set; }//get

        /// <summary>
        /// This zeroed state, with an empty InstallGuid and VersionCheckCommand "0", is what
        /// remains when Load finds nothing stored.
        /// </summary>
        public AppContext()
        {
            InstallGuid = Guid.Empty;
            LaunchCount = 0;
            VersionCheckCommand = "0";
            LastEventCategory = Category.nothing;
            LastEventTimestamp = 0;
            ToiletDefaultEventType = EventType.nothing;
            StressDefaultEventType = EventType.nothing;
            SymptomDefaultEventType = EventType.nothing;
            MedicinessDefaultEventType = EventType.nothing;
            FoodDefaultEventType = EventType.nothing;
            DrinkDefaultEventType = EventType.nothing;
            CigaretteDefaultEventType = EventType.nothing;
            SleepDefaultEventType = EventType.nothing;
            WeightDefaultEventType = EventType.nothing;
            SportDefaultEventType = EventType.nothing;
            MoodDefaultEventType = EventType.nothing;
            RelaxDefaultEventType = EventType.nothing;

            postseq_user_comment = 0;
            postseq_user_exception = 0;
            postseq_user_profile = 0;
            postseq_user_record = 0;
            postseq_user_toaster = 0;
            postseq_user_webcontent = 0;
            postseq_list_drink = 0;
            postseq_list_sport = 0;
            postseq_list_stress = 0;
            postseq_list_symptom = 0;
            postseq_list_medicament = 0;
            postseq_list_treatment = 0;
            postseq_list_relax = 0;
            getseq_user_comment = 0;
            getseq_user_exception = 0;
            getseq_user_profile = 0;
            getseq_user_record = 0;
            getseq_user_toaster = 0;
            getseq_user_webcontent = 0;
            getseq_list_drink = 0;
            getseq_list_sport = 0;
            getseq_list_stress = 0;
            getseq_list_symptom = 0;
            getseq_list_medicament = 0;
            getseq_list_treatment = 0;
            getseq_list_relax = 0;

            MasterSequence = 0;
        }

        /// <summary>
        /// Load from Json
        /// This is never setting the defaults from constructor, as Load is used at app start anyway
        /// </summary>
        public void Load()
        {
            try
            {
                if (Settings.ApplicationContext != string.Empty)
                {
                    // Each member must also be listed in the copy block below. One added to the
                    // class but not copied here is written by Save yet dropped on the next Load.
                    var ac = JsonConvert.DeserializeObject<AppContext>(Settings.ApplicationContext);
                    InstallGuid = ac.InstallGuid;
                    LaunchCount = ac.LaunchCount;
                    VersionCheckCommand = ac.VersionCheckCommand;
                    LastEventCategory = ac.LastEventCategory;
                    LastEventTimestamp = ac.LastEventTimestamp;
                    ToiletDefaultEventType = ac.ToiletDefaultEventType;
                    StressDefaultEventType = ac.StressDefaultEventType;
                    SymptomDefaultEventType = ac.SymptomDefaultEventType;
                    MedicinessDefaultEventType = ac.MedicinessDefaultEventType;
                    FoodDefaultEventType = ac.FoodDefaultEventType;
                    DrinkDefaultEventType = ac.DrinkDefaultEventType;
                    CigaretteDefaultEventType = ac.CigaretteDefaultEventType;
                    SleepDefaultEventType = ac.SleepDefaultEventType;
                    WeightDefaultEventType = ac.WeightDefaultEventType;
                    SportDefaultEventType = ac.SportDefaultEventType;
                    MoodDefaultEventType = ac.MoodDefaultEventType;
                    RelaxDefaultEventType = ac.RelaxDefaultEventType;
                    postseq_user_comment = ac.postseq_user_comment;
                    postseq_user_exception = ac.postseq_user_exception;
                    postseq_user_profile = ac.postseq_user_profile;
                    postseq_user_record = ac.postseq_user_record;
                    postseq_user_toaster = ac.postseq_user_toaster;
                    postseq_user_webcontent = ac.postseq_user_webcontent;
                    postseq_list_drink = ac.postseq_list_drink;
                    postseq_list_sport = ac.postseq_list_sport;
                    postseq_list_stress = ac.postseq_list_stress;
                    postseq_list_symptom = ac.postseq_list_symptom;
                    postseq_list_medicament = ac.postseq_list_medicament;
                    postseq_list_treatment = ac.postseq_list_treatment;
                    postseq_list_relax = ac.postseq_list_relax;
                    getseq_user_comment = ac.getseq_user_comment;
                    getseq_user_exception = ac.getseq_user_exception;
                    getseq_user_profile = ac.getseq_user_profile;
                    getseq_user_record = ac.getseq_user_record;
                    getseq_user_toaster = ac.getseq_user_toaster;
                    getseq_user_webcontent = ac.getseq_user_webcontent;
                    getseq_list_drink = ac.getseq_list_drink;
                    getseq_list_sport = ac.getseq_list_sport;
                    getseq_list_stress = ac.getseq_list_stress;
                    getseq_list_symptom = ac.getseq_list_symptom;
                    getseq_list_medicament = ac.getseq_list_medicament;
                    getseq_list_treatment = ac.getseq_list_treatment;
                    getseq_list_relax = ac.getseq_list_relax;

                    // Copied last, after all the per-kind sequence numbers, but nothing here
                    // depends on that order.
                    MasterSequence = ac.MasterSequence;
                }
            }
            catch (Exception ex)
            {
                App.apc.PostException("AppContext::Load:Exception " + ex.ToString());
            }
        }

        /// <summary>
        /// save member states into Json
        /// </summary>
        public void Save()
        {
            try
            {
                // Writes every public property and the MasterSequence field as one JSON string, so
                // the whole context is replaced on each save.
                Settings.ApplicationContext = JsonConvert.SerializeObject(this);
            }
            catch (Exception ex)
            {
                App.apc.PostException("AppContext::Save:Exception " + ex.ToString());
            }

        }
    }



    public class InAppBillingResponse
    {
        public bool value { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// Toaster
    /// </summary>
    public class Toaster
    {
        /// <summary>
        /// ToasterType has no member with value 0, so a Toaster made by this constructor holds an
        /// unnamed Type until one is assigned.
        /// </summary>
        public ToasterType Type;
        public string Command;
        public bool Critical;
        public string Text;
        public string Title;
        public string LinkUrlDroid;
        public string LinkUrliOS;

        public Toaster()
        {

        }
    }

    /// <summary>
    /// Response for GetCommands
    /// 
    /// </summary>
    public class ToasterCommandResponse
    {
        public List<Toaster> Toasters;
        /// <summary>
        /// this is the time, in seconds, the app should wait until the next check is performed
        /// 0 if the check should be skipped
        /// </summary>
        public int NextCheck;

        public ToasterCommandResponse()
        {
            // Toasters starts null, not empty, so readers must check for null before iterating. A
            // NextCheck of 3600 means waiting one hour before the next check.
            Toasters = null;
            NextCheck = 0;
        }
    }

}
