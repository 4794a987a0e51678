/*
 * Synced per-user row keyed by record_id, holding a versioned json string.
 */
using System;
using SQLite;
namespace brivaria.ibdfighter
{
    public class user_exception : BaseRecord
    {
        [PrimaryKey]
        public Guid record_id { get; set; }
        public Guid user_id { get; set; }

        public int version { get; set; }

        public string json { get; set; }
    }
}
