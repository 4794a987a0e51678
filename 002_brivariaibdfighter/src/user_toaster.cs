/*
 * Synced per-user row keyed by record_id, holding one raw body string.
 */
using System;
using SQLite;
namespace brivaria.ibdfighter
{
    public class user_toaster : BaseRecord
    {
        [PrimaryKey]
        public Guid record_id { get; set; }
        public Guid user_id { get; set; }
        public string body { get; set; }
    }
}
