/*
 * Saves and loads whole text files in the app's personal folder. Every method resolves the bare
 * file name through CreatePathToFile, so all three operations use the same location.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using brivaria.ibdfighter;
[assembly: Xamarin.Forms.Dependency(typeof(brivaria.ibdfighter.SaveAndLoad_Android))]

namespace brivaria.ibdfighter
{
    public class SaveAndLoad_Android : ISaveAndLoad
    {
        public async Task SaveTextAsync(string filename, string text)
        {
            string path = CreatePathToFile(filename);
            // File.CreateText overwrites any existing file, so each save replaces the previous
            // contents rather than appending to them.
            using (StreamWriter sw = File.CreateText(path))
            {
                await sw.WriteAsync(text);
            }
        }
        public async Task<string> LoadTextAsync(string filename)
        {
            string path = CreatePathToFile(filename);
            // Opening a missing file throws, so callers can check FileExists first.
            using (StreamReader sr = File.OpenText(path))
            {
                var text = await sr.ReadToEndAsync();
                return text;
            }
        }
        public bool FileExists(string filename)
        {
            return File.Exists(CreatePathToFile(filename));
        }

        private string CreatePathToFile(string filename)
        {
            var basePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(basePath, filename);
        }
    }
}
