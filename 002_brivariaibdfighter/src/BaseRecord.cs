/*
 * Shared base for the table record classes here: sync sequence and device, int creation and update
 * times with originals, and a deleted flag.
 */
using System;
namespace brivaria.ibdfighter
{
    public class BaseRecord
    {
        public long sync_sequence { get; set; }
        public Guid sync_device { get; set; }

        public int created_at { get; set; }
        public int updated_at { get; set; }
        public int original_created_at { get; set; }
        public int original_updated_at { get; set; }

        public bool deleted { get; set; }
    }
}
