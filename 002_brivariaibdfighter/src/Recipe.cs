/*
 * Recipe data with id, title and an Ingredient list that stays null unless assigned.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace brivaria.ibdfighter
{
    public class Recipe
    {
        public int id { get; set; }
        public string title { get; set; }
        public List<Ingredient> ingredients { get; set; }
    }
}
