/*
 * Sets up a site folder from the command line in a fixed order. It creates App_Data, builds
 * Belrivo.db from the schema script only when that file is missing, and then creates the
 * membership tables before any Membership or Roles call reads them. Running it again changes
 * nothing already in place: the script runs only for a new database, the tables use IF NOT EXISTS,
 * and the account, role and membership are each added only when absent. It exits with 0 on success
 * and 1 when the admin password is needed but unset.
 */
using System;
using System.IO;
using System.Web.Security;
using Mono.Data.Sqlite;
using SqlServerStandIn;

namespace Belrivo.Setup
{
    /// <summary>
    /// Prepares the site folder given as the argument: on first start, the Belrivo database from
    /// bin/Schema.sql through the SQL Server stand-in and the membership tables in
    /// App_Data/aspnetdb.sqlite; then the account "admin" in role Administrator when missing, its
    /// password from BELRIVO_ADMIN_PASSWORD.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Every statement uses IF NOT EXISTS, so running the batch on an existing file leaves its
        /// data alone.
        /// </summary>
        private const string MembershipSchema = @"
CREATE TABLE IF NOT EXISTS Users (pId UNIQUEIDENTIFIER PRIMARY KEY, Username TEXT, ApplicationName TEXT, Email TEXT, Comment TEXT, Password TEXT, PasswordQuestion TEXT, PasswordAnswer TEXT, IsApproved BOOLEAN, LastActivityDate DATETIME, LastLoginDate DATETIME, LastPasswordChangedDate DATETIME, CreationDate DATETIME, IsOnLine BOOLEAN, IsLockedOut BOOLEAN, LastLockedOutDate DATETIME, FailedPasswordAttemptCount INTEGER, FailedPasswordAttemptWindowStart DATETIME, FailedPasswordAnswerAttemptCount INTEGER, FailedPasswordAnswerAttemptWindowStart DATETIME);
CREATE TABLE IF NOT EXISTS Roles (Rolename TEXT, ApplicationName TEXT);
CREATE TABLE IF NOT EXISTS UsersInRoles (Username TEXT, Rolename TEXT, ApplicationName TEXT);";

        public static int Main(string[] args)
        {
            // One argument, the site folder, is required. A relative path resolves against the
            // current directory.
            var site = Path.GetFullPath(args[0]);
            var data = Path.Combine(site, "App_Data");
            Directory.CreateDirectory(data);
            // Sets DataDirectory so connection strings that use |DataDirectory| point at this
            // App_Data folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", data);

            var db = Path.Combine(data, "Belrivo.db");
            if (!File.Exists(db))
            {
                SqlStandInFactory.CreateDatabase("Data Source=" + db + ";Initial Catalog=Belrivo", File.ReadAllText(Path.Combine(site, "bin", "Schema.sql")));
                Console.WriteLine("Created " + db);
            }

            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(data, "aspnetdb.sqlite")))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = MembershipSchema;
                command.ExecuteNonQuery();
            }

            const string admin = "admin", role = "Administrator";
            // The password variable is read only when admin is missing. If it is unset, the method
            // returns 1 before the role steps run.
            if (Membership.GetUser(admin) == null)
            {
                var password = Environment.GetEnvironmentVariable("BELRIVO_ADMIN_PASSWORD");
                if (string.IsNullOrEmpty(password))
                {
                    Console.Error.WriteLine("Set BELRIVO_ADMIN_PASSWORD to create the account \"admin\".");
                    return 1;
                }
                Membership.CreateUser(admin, password);
                Console.WriteLine("Created the account \"admin\".");
            }
            // The role and the membership are checked separately, so an existing admin without the
            // role still gets it.
            if (!Roles.RoleExists(role))
                Roles.CreateRole(role);
            if (!Roles.IsUserInRole(admin, role))
                Roles.AddUserToRole(admin, role);
            return 0;
        }
    }
}
