/*
 * Serves the app's local storage: cart items, the single User row and the single Settings row. The
 * constructor prepares tables in one of two modes, and App exposes one instance through App.Db.
 * The single-row and single-item getters return null when nothing matches.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace AgricultureApp
{
    /// <summary>
    /// Wraps one SQLite connection; every call takes a single lock shared by all instances.
    /// </summary>
    public class Database
    {
        static object locker = new object();
        SQLiteConnection database;

        public Database(SQLiteConnection conn, bool bUpdate)
        {
           
            database = conn;
            // Update mode only makes sure the cart table exists and empties it, leaving users and
            // settings alone. Otherwise all four tables are created, and tables that already exist
            // are kept.
            if (bUpdate)
            {
                database.CreateTable<ShoppingChartItem>();
                database.DeleteAll<ShoppingChartItem>();
            }
            else
            {
                database.CreateTable<DbVersion>();
                database.CreateTable<User>();
                database.CreateTable<Settings>();
                database.CreateTable<ShoppingChartItem>();
            }
            
        }

        #region Shopping Chart Items
        public ShoppingChartItem GetShoppingItems(int itemID)
        {
            lock (locker)
            {
                // Matches on ItemID, not on the row key Id, and returns the first match or null.
                return database.Query<ShoppingChartItem>("SELECT * FROM [ShoppingChartItem] where ItemId = ?", itemID).FirstOrDefault();
            }
        }
        public List<ShoppingChartItem> ListShoppingItems()
        {
            lock (locker)
            {
                return database.Query<ShoppingChartItem>("SELECT * FROM [ShoppingChartItem]");
            }
        }
        public void AddShoppingItem(ShoppingChartItem item)
        {
            lock (locker)
            {
                database.Insert(item);
            }
        }
        public void DeleteShoppingItem(ShoppingChartItem item)
        {
            lock (locker)
            {
                database.Delete(item);
            }
        }
        public void PurgeCart()
        {
            lock (locker)
            {
                database.DeleteAll<ShoppingChartItem>();
            }
        }
        /// <summary>
        /// Update and Delete match on the primary key Id, so the item must come from an earlier
        /// read or insert.
        /// </summary>
        public void UpdateShoppingItem(ShoppingChartItem item)
        {
            lock (locker)
            {
                database.Update(item);
            }
        }
        #endregion

        #region User
        public void AddUser(User user)
        {
            lock (locker)
            {
                database.Insert(user);
            }
        }
        public Settings GetSettings() {
            lock (locker) {
                // The query has no ORDER BY, so if there are several rows the one returned is
                // whichever SQLite yields first; App inserts a row only when none exists.
                List<Settings> s = database.Query<Settings>("SELECT * FROM [Settings]");
                if (s.Count == 0) {
                    return null;
                }
                return s[0];
            }
        }
        public void UpdateSettings(Settings user) {
            lock (locker) {
                database.Update(user);
            }
        }
        public void AddSettings(Settings user) {
            lock (locker) {
                database.Insert(user);
            }
        }

        public void UpdateUser(User user)
        {
            lock (locker)
            {
                database.Update(user);
            }
        }
        /// <summary>
        /// Returns null when no user is stored, which App and LoginPage treat as no signed-in user.
        /// </summary>
        public User GetUser()
        {
            lock (locker)
            {
                List<User> s = database.Query<User>("SELECT * FROM [User]");
                if (s.Count == 0)
                {
                    return null;
                }
                return s[0];
            }
        }
        internal void DeleteUser(User user)
        {
            lock (locker)
            {
                database.Delete(user);
            }
        }
        #endregion
    }
}
