using System;
using MySqlConnector;

namespace Tests
{
    /// <summary>
    /// Reads and writes the database the started services use (start.sh), to put each test's own
    /// rows in place and to check what an operation stored. MARIADB points at it.
    /// </summary>
    static class Db
    {
        static readonly string ConnectionString = Environment.GetEnvironmentVariable("MARIADB") ?? "Server=localhost;Database=ShuttleMobile;User ID=shuttle;Password=shuttle";

        public static long Insert(string sql, params object[] values)
        {
            using (var connection = Open())
            using (var command = Command(connection, sql, values))
            {
                command.ExecuteNonQuery();
                return command.LastInsertedId;
            }
        }

        public static object Scalar(string sql, params object[] values)
        {
            using (var connection = Open())
            using (var command = Command(connection, sql, values))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// A company of its own for each test, so tests never see each other's rows.
        /// </summary>
        public static int NewCompany(out string key)
        {
            key = "key-" + Guid.NewGuid().ToString("N");
            return (int)Insert("INSERT INTO Company (CompanyKey, CompanyName, Identifier) VALUES (@p0, @p1, 'America/New_York')", key, "Company " + key);
        }

        public static int NewUser(int companyId, string userName, string password, bool driver = true)
        {
            long role = Convert.ToInt64(Scalar("SELECT RoleId_Pk FROM Role WHERE RoleCode = @p0", driver ? "DRV" : "MGR") ?? Insert("INSERT INTO Role (RoleName, RoleCode) VALUES (@p0, @p1)", driver ? "Driver" : "Manager", driver ? "DRV" : "MGR"));
            string stored = new DalsaNo.UserAccountBal().EncrypttString(password, true);
            return (int)Insert("INSERT INTO Users (CompanyId_Fk, RoleId_Fk, UserName, Password, FirstName, LastName, Phone, CanBeDriver, CreatedBy) VALUES (@p0, @p1, @p2, @p3, @p4, 'Tester', '555-0100', @p5, 'test')",
                companyId, role, userName, stored, userName, driver ? 1 : 0);
        }

        /// <summary>
        /// A pickup or drop-off place of the company, in a category of its own.
        /// </summary>
        public static int NewPlace(int companyId, string name, bool airline = false)
        {
            long category = Insert("INSERT INTO Location (CompanyId_Fk, Name, Code) VALUES (@p0, @p1, @p2)", companyId, name + " category", airline ? "AIR" : "OTH");
            return (int)Insert("INSERT INTO SubLocation (LocationId_Fk, CompanyId_Fk, SubLocation, Address, IsAirline) VALUES (@p0, @p1, @p2, @p3, @p4)",
                category, companyId, name, name + " address", airline);
        }

        /// <summary>
        /// A party of the company from one place to another; other columns can be set afterwards
        /// with Execute.
        /// </summary>
        public static int NewParty(int companyId, string code, int fromId, int toId, int status = 7, int driverId = -1, int typeId = 11, DateTime? booking = null, int adults = 2, int children = 0)
        {
            return (int)Insert("INSERT INTO Party (CompanyId_Fk, Code, FromId, ToId, Status, DriverId_Fk, PartyTypeId_Fk, Booking_Date, AdultCount, ChildCount, FirstName, LastName, PhoneNumber, CreatedBy) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, 'Guest', @p1, '555-0199', 'test')",
                companyId, code, fromId, toId, status, driverId, typeId, booking ?? DateTime.Now, adults, children);
        }

        public static void Execute(string sql, params object[] values)
        {
            Insert(sql, values);
        }

        static MySqlConnection Open()
        {
            var connection = new MySqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        static MySqlCommand Command(MySqlConnection connection, string sql, object[] values)
        {
            var command = new MySqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return command;
        }
    }
}
