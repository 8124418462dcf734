/*
 * Tests the GPS service in process, without HTTP. Each test makes its own company and drivers
 * through Db, then either records positions through the service or inserts DriverHistory rows
 * itself. It reads them back through the service's history calls and through SQL. Position writes
 * rows with chosen times and longitudes, so a test controls the order and the day of each point.
 * CompanyTime turns a wall-clock time in the company's zone into the server's local time that
 * those rows are stored in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalsaNo.Services.gps;
using ShuttleQEntities;
using Xunit;

namespace Tests
{
    public class GpsTests
    {
        readonly IGpsManage service = new GpsManage();

        /// <summary>
        /// Latitude is fixed at 40.7 and RecordType at 'New Record', and only the longitude varies,
        /// so assertions on longitude tell the points apart. The row bypasses the service, so its
        /// CreatedDate is exactly the given time.
        /// </summary>
        static void Position(int company, int user, string message, DateTime at, double longitude = -74.0)
        {
            Db.Execute("INSERT INTO DriverHistory (CompanyId_Fk, UserId_Fk, Message, Longitude, Latitude, RecordType, CreatedDate) VALUES (@p0, @p1, @p2, @p3, 40.7, 'New Record', @p4)",
                company, user, message, longitude, at);
        }

        /// <summary>
        /// A time of the company's day (New York, as Db.NewCompany sets it) in the server's time.
        /// </summary>
        static DateTime CompanyTime(int year, int month, int day, int hour, int minute)
        {
            // Example: 2026-03-10 23:59 in New York becomes the same instant on the server's
            // clock. A server in another zone therefore still stores a time that falls on the
            // company's 10 March.
            return TimeZoneInfo.ConvertTime(new DateTime(year, month, day, hour, minute, 0), TimeZoneInfo.FindSystemTimeZoneById("America/New_York"), TimeZoneInfo.Local);
        }

        [Fact]
        public void APositionRecordedShowsInTodaysHistory()
        {
            int company = Db.NewCompany(out string key);
            int ann = Db.NewUser(company, "ann", "p");

            // The strings are, in order: company, device type, key, user, longitude, latitude,
            // party id, message, record type and device token. The stored row checked below bears
            // this order out.
            var result = service.GetDriverLatLog(company.ToString(), "Android", key, ann.ToString(), "-74.01", "40.71", "12", "Picked up", "New Record", "dev-1");
            // An empty date reads the current day, which is why the point just recorded shows up.
            var history = service.GetDriverHistory(company.ToString(), "Android", key, ann.ToString(), "", "1");

            Assert.Equal("1", result.ResposeCode);
            // The stored row keeps party id 12, latitude 40.71 and device token dev-1 from the
            // call.
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM DriverHistory WHERE UserId_Fk = @p0 AND PartyId_Fk = 12 AND Latitude = 40.71 AND DeviceToken = 'dev-1'", ann)));
            Assert.Equal("1", history.ResposeCode);
            var point = history.data.Single();
            Assert.Equal("Picked up", point.Message);
            Assert.Equal(-74.01, point.Longitude);
            // The driver name joins the user's name with the surname that Db.NewUser gives the
            // user.
            Assert.Equal("ann Tester", point.DriverName);
            // LastRecord is a string flag, 'true' on the newest point of the day.
            Assert.Equal("true", point.LastRecord);
        }

        [Fact]
        public void APositionListIsRecordedInOrder()
        {
            int company = Db.NewCompany(out string key);
            int ann = Db.NewUser(company, "ann", "p");
            var positions = new List<GpsList>
            {
                new GpsList { Longitude = -74.1, Latitude = 40.1, Message = "AutoRefresh", RecordType = "New Record", PartyId = "5" },
                new GpsList { Longitude = -74.2, Latitude = 40.2, Message = "Dropped Off", RecordType = "New Record", PartyId = "5" }
            };

            var result = service.GetDriverLatLogList(positions, company.ToString(), "Android", key, ann.ToString(), "dev-1");
            // An empty list is answered with 117 and a wrong key with 103.
            var empty = service.GetDriverLatLogList(new List<GpsList>(), company.ToString(), "Android", key, ann.ToString(), "dev-1");
            var wrongKey = service.GetDriverLatLogList(positions, company.ToString(), "Android", "wrong", ann.ToString(), "dev-1");

            Assert.Equal("1", result.ResposeCode);
            // Ordering by the primary key shows the rows went in in list order. The result holds
            // only two messages, so the wrong-key call, which sent the same list, stored nothing.
            Assert.Equal("AutoRefresh,Dropped Off", Db.Scalar("SELECT GROUP_CONCAT(Message ORDER BY DriverHistoryId_Pk) FROM DriverHistory WHERE UserId_Fk = @p0 AND PartyId_Fk = 5 AND DeviceToken = 'dev-1'", ann));
            Assert.Equal("117", empty.ResposeCode);
            Assert.Equal("103", wrongKey.ResposeCode);
        }

        [Fact]
        public void DriverHistorySortsTheDayIntoItsEvents()
        {
            int company = Db.NewCompany(out string key);
            int ann = Db.NewUser(company, "ann", "p");
            // Times five minutes apart fix the day's order, and each longitude marks one point for
            // the assertions below.
            Position(company, ann, "User LoggedIn", CompanyTime(2026, 5, 4, 8, 0), -74.0);
            Position(company, ann, "AutoRefresh", CompanyTime(2026, 5, 4, 8, 5), -74.1);
            Position(company, ann, "Picked up", CompanyTime(2026, 5, 4, 8, 10), -74.2);
            Position(company, ann, "AutoRefresh", CompanyTime(2026, 5, 4, 8, 15), -74.3);
            Position(company, ann, "Pending", CompanyTime(2026, 5, 4, 8, 20), -74.4);

            // This call takes the date as month/day/year.
            var result = service.DriverHistory(company.ToString(), "Android", key, ann.ToString(), "05/04/2026", "1");

            Assert.Equal("1", result.ResposeCode);
            // The first login becomes the starting point and also sits in the UserLoggedIn group,
            // and AutoRefresh keeps both of its points in time order. The Pending point is
            // asserted in no group, and with no Dropped Off message that group is null rather than
            // empty.
            Assert.Equal("User LoggedIn", result.data.StartingPoint.Mesg);
            Assert.Equal(-74.0, result.data.UserLoggedIn.LatLong.Single().Longitude);
            Assert.Equal(new[] { -74.1, -74.3 }, result.data.AutoRefresh.LatLong.Select(p => p.Longitude));
            Assert.Equal(-74.2, result.data.PickedUp.LatLong.Single().Longitude);
            Assert.Null(result.data.DroppedOff);
        }

        [Fact]
        public void HistoryKeepsToTheDriverAndTheCompanysDayOldestFirst()
        {
            int company = Db.NewCompany(out string key);
            int ann = Db.NewUser(company, "ann", "p");
            int bob = Db.NewUser(company, "bob", "p");
            // The late point is inserted before the early one, so the order of the result must
            // come from the times, not from insertion. The points a minute either side of the
            // company's day, and bob's point, must all be left out.
            Position(company, ann, "late", CompanyTime(2026, 3, 10, 23, 59), -74.3);
            Position(company, ann, "early", CompanyTime(2026, 3, 10, 0, 1), -74.1);
            Position(company, ann, "day before", CompanyTime(2026, 3, 9, 23, 59));
            Position(company, ann, "day after", CompanyTime(2026, 3, 11, 0, 1));
            Position(company, bob, "his", CompanyTime(2026, 3, 10, 12, 0));

            // Here the date is written year-month-day.
            var result = service.GetDriverHistory(company.ToString(), "Android", key, ann.ToString(), "2026-03-10", "1");
            var wrongKey = service.GetDriverHistory(company.ToString(), "Android", "wrong", ann.ToString(), "2026-03-10", "1");

            Assert.Equal(new[] { "early", "late" }, result.data.Select(p => p.Message));
            // PrevLongitude of the first point is its own longitude, -74.1. For the second point
            // it is the longitude of the one before it, also -74.1.
            Assert.Equal(new[] { -74.1, -74.1 }, new[] { result.data[0].PrevLongitude, result.data[1].PrevLongitude });
            Assert.Equal(new[] { "false", "true" }, result.data.Select(p => p.LastRecord));
            Assert.Equal("103", wrongKey.ResposeCode);
            Assert.Null(wrongKey.data);
        }
    }
}
