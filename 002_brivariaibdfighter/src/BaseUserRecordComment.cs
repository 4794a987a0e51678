/*
 * A stored comment row with an owner id and a versioned json string, next to UserComment, a plain
 * pair of category and comment text.
 */
using System;
using SQLite;
namespace brivaria.ibdfighter
{
    public class user_comment : BaseRecord
    {
        [PrimaryKey]
        public Guid record_id { get; set; }
        public Guid user_id { get; set; }

        public int version { get; set; }

        public string json { get; set; }
    }

    public class UserComment
    {
        public string Category { get; set; }
        public string Comment { get; set; }
    }
}
