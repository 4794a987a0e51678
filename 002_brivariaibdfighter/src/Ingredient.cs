/*
 * Plain data shape for an ingredient: an integer id and a title.
 */
using Newtonsoft.Json;

namespace brivaria.ibdfighter
{
    public class Ingredient
    {
        public int id { get; set; }
        public string title { get; set; }
    }
}
