/*
 * Reply shape holding a single string field named buffer.
 */
using Newtonsoft.Json;

namespace brivaria.ibdfighter
{
    public class SimpleResponse
    {
        public string buffer { get; set; }
    }
}
