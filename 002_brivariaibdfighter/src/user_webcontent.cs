/*
 * Synced per-user row keyed by record_id, holding a page_name and its body text.
 */
using System;
using SQLite;
namespace brivaria.ibdfighter
{

    public class user_webcontent : BaseRecord
    {
        [PrimaryKey]
        public Guid record_id { get; set; }
        public Guid user_id { get; set; }

        public string page_name { get; set; }
        public string body { get; set; }
    }
}
