/*
 * Plain data holder pairing text fields and a timestamp with a user_record reference and two
 * boolean flags.
 */
using System;
using Xamarin.Forms;

namespace brivaria.ibdfighter
{
    public class ListItem
    {
        public string DateTime { get; set; }
        public string DateTimeFull { get; set; }
        /// <summary>
        /// Unlike the string DateTime and DateTimeFull properties, this holds a real DateTime, and
        /// nothing here keeps the three in sync.
        /// </summary>
        public DateTime RawDateTime { get; set; }
        public string Category { get; set; }
        public string Details { get; set; }
        public user_record item { get; set; }

        public bool deletable {get; set; }

        public bool rev_deletable { get; set; }
    }
}
