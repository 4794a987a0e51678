/*
 * Holds two shapes of a user's diary entry. user_record is the stored, synced row that keeps its
 * payload as a json string with a version number. UserRecord is a flat event object with one
 * boolean per event kind, followed by that kind's values.
 */
using System;
using SQLite;
namespace brivaria.ibdfighter
{

    public class user_record : BaseRecord
    {
        /// <summary>
        /// sqlite-net key attribute, so each stored row needs its own Guid.
        /// </summary>
        [PrimaryKey]
        public Guid record_id { get; set; }
        public Guid user_id { get; set; }

        public int version { get; set; }

        public string json { get; set; }
    }

    /// <summary>
    /// Nothing here makes the event flags exclusive, so one object can have several of them set.
    /// </summary>
    public class UserRecord
    {
        public int EventTimestamp { get; set; }

        public bool ToiletEvent { get; set; }
        public int ToiletConsistence { get; set; }
        public int ToiletBlood { get; set; }

        public bool StressEvent { get; set; }
        public int StressLevel { get; set; }
        public int StressId { get; set; }

        public bool FoodEvent { get; set; }
        public int FoodId { get; set; }
        public string FoodName { get; set; }

        public bool DrinkEvent { get; set; }
        public int DrinkId { get; set; }
        public int DrinkAmount { get; set; }

        public bool CigaretteEvent { get; set; }
        public int CigaretteAmount { get; set; }

        public bool DrugsEvent { get; set; }
        public int DrugsId { get; set; }
        public int DrugsAmount { get; set; }

        public bool SymptomEvent { get; set; }
        public int SymptomLevel { get; set; }
        public int SymptomId { get; set; }

        public bool TemperatureEvent { get; set; }
        public double TemperatureValue { get; set; }

        public bool SleepEvent { get; set; }
        /// <summary>
        /// Sleep and sport have their own start and stop times, separate from EventTimestamp.
        /// </summary>
        public int SleepStartTimestamp { get; set; }
        public int SleepQuality { get; set; }
        public int SleepStopTimestamp { get; set; }

        public bool WeightEvent { get; set; }
        public double WeightValue { get; set; }

        public bool SportEvent { get; set; }
        public int SportStartTimestamp { get; set; }
        public int SportId { get; set; }
        public int SportIntensity { get; set; }
        public int SportStopTimestamp { get; set; }

        public bool MoodEvent { get; set; }
        public int MoodLevel { get; set; }

        public bool RelaxEvent { get; set; }
        public int RelaxId { get; set; }

        /// <summary>
        /// This is kept apart from the boolean flags, and nothing in this class ties its value to
        /// them.
        /// </summary>
        public int EventTypeDescriptor { get; set; }
    }
}
