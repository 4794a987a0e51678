/*
 * Checks AppCore's recent-selection list. Each write puts the item first, drops an earlier entry
 * with the same id and trims the list to the given count. Each read returns at most the requested
 * count for its key. The constructor gives every test a fresh HOME folder with a Documents
 * subfolder. Parallel runs are off because HOME is shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using brivaria.ibdfighter;
using brivaria.ibdfighter.Helper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IBDFighter.Tests
{
    public class LastSelectionTests
    {
        public LastSelectionTests()
        {
            var home = Path.Combine(Path.GetTempPath(), "ibdfighter-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
        }

        [Fact]
        public void AnItemMovesToTheFrontAndTheListIsCutToTheCount()
        {
            var core = new AppCore();
            // Trace with a count of 3: 1 gives [1], 2 gives [2,1], 3 gives [3,2,1], 2 again gives
            // [2,3,1], and 4 gives [4,2,3] once the list is cut to 3.
            foreach (var id in new[] { 1, 2, 3, 2, 4 })
                core.WriteLastActiveSelection("drink", 3, new LastSelectionItem { Id = id, Text = "item " + id });

            Assert.Equal(new[] { 4, 2, 3 }, core.ReadLastActiveSelection("drink", 5).Select(i => i.Id));
            Assert.Equal(new[] { 4, 2 }, core.ReadLastActiveSelection("drink", 2).Select(i => i.Id));
            Assert.Empty(core.ReadLastActiveSelection("sport", 5));

            // A count of 0 keeps nothing, so even a fresh write leaves "sport" empty.
            core.WriteLastActiveSelection("sport", 0, new LastSelectionItem { Id = 1 });
            Assert.Empty(core.ReadLastActiveSelection("sport", 5));
        }
    }
}
