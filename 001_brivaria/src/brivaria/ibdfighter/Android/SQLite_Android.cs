using System;
using System.IO;
using SQLite;
using Xamarin.Forms;
using IBDFighter.Android;
[assembly: Dependency(typeof(brivaria.ibdfighter.Android.SQLite_Android))]

namespace brivaria.ibdfighter.Android
{
    public class SQLite_Android:ISQLite
    {
        public SQLite_Android()
        {
        }

        public SQLite.SQLiteConnection GetConnection()
        {
           
            // The bundled raw database is copied only when no file exists at path, so later
            // launches keep user data and a newer bundled file is never applied.
            var sqliteFilename = "IbdSQLite.db3";
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal); 
            var path = Path.Combine(documentsPath, sqliteFilename);

            // If the copy throws, the partial file is removed and the connection below opens a
            // new database at path.
            try
            {
                // Just copy to Documents/ folder. You should read it from there
                if (!File.Exists(path))
                {
                    using (var s = Forms.Context.Resources.OpenRawResource(Resource.Raw.IbdSQLite))
                    using (FileStream writeStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        ReadWriteStream(s, writeStream);
                    }
                }
            }
            catch (Exception)
            {
                File.Delete(path);
            }
            // Each call opens a new connection.
            var conn = new SQLite.SQLiteConnection(path);
            // Return the database connection
            return conn;
        }

        /// <summary>
        /// Copies in 256-byte chunks until Read returns 0, then closes both streams.
        /// </summary>
        private void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            int Length = 256;
            Byte[] buffer = new Byte[Length];
            int bytesRead = readStream.Read(buffer, 0, Length);
            // write the required bytes  
            while (bytesRead > 0)
            {
                writeStream.Write(buffer, 0, bytesRead);
                bytesRead = readStream.Read(buffer, 0, Length);
            }
            readStream.Close();
            writeStream.Close();
        }

    }

}
