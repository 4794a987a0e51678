/*
 * Tests of food search and recording. Each test signs up a fresh account and reaches the food page
 * through OpenFoodPage, then types a term and searches through Search. They check where a search
 * leads: a no-results page, the entry page directly for a single match, or a list for several
 * matches. FoodRecords reduces the backend's user_record rows to the id and name of food events.
 * OpenFoodPage's firstTime flag must match whether the event type will still be asked.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

namespace IBDFighter.Tests
{
    public class FoodTests
    {
        [Fact]
        public void SearchesOpenTheirPagesAndALastSelectionRowRecordsAtOnce()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend);
            phone.Register("food1@example.com").FinishWizard();

            OpenFoodPage(phone, true);
            // An unmatched term leads to the no-results page, which repeats the term in quotes.
            Search(phone, "Lasagne").WaitFor("Page FoodSearchNoResultsPage", "\"Lasagne\"");
            phone.Do("tap ButtonSearchAgain").WaitFor("Page FoodPage");
            // The whole term is searched: an "&" in it starts no other parameter.
            Search(phone, "Salmon & spinach").WaitFor("Page FoodSearchNoResultsPage", "\"Salmon & spinach\"");
            phone.Do("tap ButtonSearchAgain").WaitFor("Page FoodPage");
            Search(phone, "Lasagne").WaitFor("Page FoodSearchNoResultsPage");
            // Adding a new food from the no-results page opens the entry page with the searched
            // term prefilled and saving disabled.
            phone.Do("tap linkAddNewFood").WaitFor("Page FoodCustomEntryPage", "Label labelTitle \"Add food\"", "Entry FoodEntry \"Lasagne\"",
                "Button ButtonContinue \"Save and finish\" disabled");
            // Two backs undo the entry page and then the no-results page.
            phone.Do("back").Do("back").WaitFor("Page FoodPage");
            // A single match opens its entry page directly, showing its ingredient count.
            Search(phone, "Porridge").WaitFor("Page FoodCustomEntryPage", "Entry FoodEntry \"Porridge\"", "Contains 3 ingredients");
            phone.Do("back").WaitFor("Page FoodPage");
            // Several matches open a list, and tapping one opens its entry page.
            Search(phone, "with").WaitFor("Page FoodSearchMoreResultsPage", "Baked salmon with spinach", "Pasta with tomato sauce");
            phone.Do("tap Chicken with rice").WaitFor("Page FoodCustomEntryPage", "Entry FoodEntry \"Chicken with rice\"", "Contains 4 ingredients");
            // Saving records the food and returns home.
            phone.Do("tap ButtonContinue").WaitFor("Page HomePage");

            OpenFoodPage(phone, false);
            phone.WaitFor("StackLayout LastValues", "Label \"Chicken with rice\"");
            // A last-selection row records the food at once, without going through the entry page.
            phone.Do("tap Chicken with rice").WaitFor("Page HomePage");
            var foods = FoodRecords(backend, phone, 2);
            // Both records, the saved one and the repeated one, carry the same id and name.
            Assert.All(foods, f => Assert.Equal((1, "Chicken with rice"), f));
        }

        [Fact]
        public void AChangedRecipeIsPostedAndTheRecordTakesItsNewId()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend);
            phone.Register("food2@example.com").FinishWizard();

            OpenFoodPage(phone, true);
            Search(phone, "Porridge").WaitFor("Page FoodCustomEntryPage", "Contains 3 ingredients");
            phone.Do("tap linkShowIngredients").WaitFor("Label \"Oats\"", "Label \"Milk\"", "Label \"Banana\"");
            // X removes the first ingredient shown, Oats, as the later checks confirm.
            phone.Do("tap X").Do("tap AddIngredient").WaitFor("Page FoodAddIngredientPage");
            phone.Do("set IngredientSearch Ric").WaitFor("Label \"Rice\"");
            phone.Do("tap Rice").WaitFor("Page FoodCustomEntryPage", "Label \"Rice\"");
            phone.Do("tap AddIngredient").WaitFor("Page FoodAddIngredientPage");
            phone.Do("set IngredientSearch Eg").WaitFor("Label \"Egg\"");
            // Leaving the ingredient search with ButtonBack adds nothing, so Egg must not appear.
            phone.Do("tap ButtonBack").WaitFor("Page FoodCustomEntryPage");
            var entry = phone.WaitFor("Label \"Milk\"", "Label \"Banana\"", "Label \"Rice\"");
            Assert.DoesNotContain("Oats", entry);
            Assert.DoesNotContain("Egg", entry);
            // The value sent is a single space, and a blank name disables saving.
            phone.Do("set FoodEntry  ").WaitFor("Button ButtonContinue \"Save and finish\" disabled");
            phone.Do("set FoodEntry Rice porridge").Do("tap ButtonContinue").WaitFor("Page HomePage");

            // The changed recipe is saved under a different id from the one the search opened.
            Assert.Equal((7, "Rice porridge"), FoodRecords(backend, phone, 1).Single());
            OpenFoodPage(phone, false);
            phone.WaitFor("Label \"Rice porridge\"");
            // Searching the new name finds the recipe with its three remaining ingredients.
            Search(phone, "Rice porridge").WaitFor("Page FoodCustomEntryPage", "Entry FoodEntry \"Rice porridge\"", "Contains 3 ingredients");
        }

        [Fact]
        public void WithTheBackendStoppedASearchShowsAnAlertAndRecordsNothing()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend);
            phone.Register("food3@example.com").FinishWizard();
            OpenFoodPage(phone, true);
            // The backend process is killed once the food page is open, so the next search cannot
            // reach it.
            backend.Dispose();

            Search(phone, "Porridge").WaitFor("[alert] Error", "[alert] buttons: OK");
            phone.Do("tap OK").WaitFor("Page FoodPage");
            // A failed ingredient lookup leaves no spinning indicator behind.
            phone.Do("tap linkAddNewFood").WaitFor("Page FoodCustomEntryPage");
            phone.Do("tap linkShowIngredients").Do("tap AddIngredient").WaitFor("Page FoodAddIngredientPage");
            phone.Do("set IngredientSearch Rice");
            // The wait gives the failed ingredient lookup time to end before the screen is checked
            // for the indicator.
            Thread.Sleep(3000);
            Assert.DoesNotContain("ActIndicator", phone.WaitFor("Page FoodAddIngredientPage"));
            // No last selection was written to the preferences, so the failed search recorded
            // nothing.
            Assert.DoesNotContain("FoodLastSelection", File.ReadAllText(Path.Combine(phone.Home, "Documents", "settings.prefs.json")));
        }

        /// <summary>
        /// firstTime must be true only while the food event type is not yet remembered.
        /// </summary>
        static void OpenFoodPage(Phone phone, bool firstTime)
        {
            phone.Do("tap Food");
            if (firstTime)
            {
                phone.WaitFor("Page EventTypeSelector");
                phone.Do("tap ButtonNext");
            }
            phone.WaitFor("Page DateTimeSelector");
            phone.Do("tap ButtonNext").WaitFor("Page FoodPage");
        }

        /// <summary>
        /// Returns the phone so callers can chain the WaitFor that names the page they expect.
        /// </summary>
        static Phone Search(Phone phone, string text)
        {
            return phone.Do("set FoodEntry " + text).Do("tap ButtonSearch");
        }

        /// <summary>FoodId and FoodName of the user's food records the backend holds, once there are count of them.</summary>
        static (int, string)[] FoodRecords(Backend backend, Phone phone, int count)
        {
            // count applies to all of the user's user_record rows before the food filter, so other
            // records would also count toward the wait.
            return backend.Rows(phone, "user_record", count).Where(j => (bool)j["FoodEvent"]).Select(j => ((int)j["FoodId"], (string)j["FoodName"])).ToArray();
        }
    }
}
