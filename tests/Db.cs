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
