/*
 * Base row for the reference lists, keyed by record_id, with an item_id, validity fields and
 * English text, which getText returns unchanged.
 */
using System;
using SQLite;

namespace brivaria.ibdfighter
{
    public class BaseReferenceList : BaseRecord
    {
        [PrimaryKey]
        public Guid record_id { get; set; }
        public int item_id { get; set; }
        public int valid { get; set; }
        public int valid_from { get; set; }
        public int? valid_to { get; set; }
        public string translation_en { get; set; }

        public string getText()
        {
            return translation_en;
        }
    }
}
