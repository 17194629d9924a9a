/*
 * Local SQLite store for Preferencias rows through sqlite-net's async connection. The constructor
 * blocks until the table exists, so the object is ready for queries once built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;

namespace BrideLio.Portable
{
    public class DDatabase
    {
        readonly SQLiteAsyncConnection database;

        public DDatabase(string dbPath)
        {
            database = new SQLiteAsyncConnection(dbPath);
            database.CreateTableAsync<Preferencias>().Wait();
           
        }

        public async Task<List<Preferencias>> GetItemsAsync()
        {
            return await database.Table<Preferencias>().ToListAsync();
        }
       
        public Task<Preferencias> GetItemAsync(int id)
        {
            // Returns null when no row has that ID.
            return database.Table<Preferencias>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }
       
        public Task<int> SaveItemAsync(Preferencias item)
        {
            // ID 0 is treated as never stored and inserted; any other ID updates the matching row.
            // Both return the count of rows affected.
            if (item.ID != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }
       
        public Task<int> DeleteItemAsync(Preferencias item)
        {
            return database.DeleteAsync(item);
        }

       
       
    }
}
