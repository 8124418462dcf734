/*
 * Integration tests that run the user-account service against the database through the Db helper,
 * seeding rows with SQL and then checking both the returned response and the rows the service
 * writes. Each test creates its own company and key, so the tests don't depend on each other's
 * data.
 */
using System;
using System.Linq;
using DalsaNo.Services.UserAccount;
using Xunit;

namespace Tests
{
    public class UserAccountTests
    {
        readonly IUserAccount service = new UserAccount();

        [Fact]
        public void LoginReturnsTheUserWithRulesAndPaymentTypesAndRecordsIt()
        {
            int company = Db.NewCompany(out string key);
            int user = Db.NewUser(company, "ann", "secret");
            Db.Insert("INSERT INTO UserRuleAccess (UserId_Fk, RuleId_Fk, Access) VALUES (@p0, 42, 1), (@p0, 43, 0)", user);
            // Option 55 has Status 0, and the later assertion expects only Cash then Credit, which
            // is name order rather than Id order.
            Db.Insert("INSERT INTO PaymentOption (Id, CompanyId_Fk, Name, Status) VALUES (56, @p0, 'Credit', 1), (57, @p0, 'Cash', 1), (55, @p0, 'Account', 0)", company);

            var result = service.UserLogin("ann", "secret", "-80.1", "25.7", "Android", key, "device-1");

            Assert.Equal("1", result.ResposeCode);
            var account = result.data.Single();
            Assert.Equal(user, account.UserId);
            Assert.Equal(company, account.CompanyId);
            Assert.Equal(new[] { 42, 43 }, account.UserRuleslist.Select(r => r.RuleId));
            Assert.True(account.UserRuleslist[0].Access);
            Assert.Equal(new[] { "Cash", "Credit" }, account.PaymentTypelist.Select(p => p.Name));
            // The third login argument is expected to be stored as the history row's Longitude.
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM DriverHistory WHERE UserId_Fk = @p0 AND Message = 'User LoggedIn' AND Longitude = -80.1", user)));
            Assert.Equal("device-1", Db.Scalar("SELECT DeviceToken FROM Users WHERE UserId_Pk = @p0", user));
        }

        [Fact]
        public void LoginRefusesAWrongPasswordOrKey()
        {
            int company = Db.NewCompany(out string key);
            Db.NewUser(company, "bob", "secret");

            var wrongPassword = service.UserLogin("bob", "guess", "0", "0", "Android", key, "");
            // A valid password with an unknown key must give a different code, 103, than a bad
            // password, 101.
            var wrongKey = service.UserLogin("bob", "secret", "0", "0", "Android", "no-such-key", "");

            Assert.Equal("101", wrongPassword.ResposeCode);
            Assert.Equal("Invalid user name or password", wrongPassword.Description);
            Assert.Null(wrongPassword.data);
            Assert.Equal("103", wrongKey.ResposeCode);
        }

        [Fact]
        public void AFailedOperationWritesItsExceptionLogRow()
        {
            // Takes the highest existing log Id so only rows written by this call are checked;
            // COALESCE gives 0 on an empty table.
            var last = Convert.ToInt64(Db.Scalar("SELECT COALESCE(MAX(Id), 0) FROM ExceptionLog"));

            // A non-numeric second argument makes the call fail, leaving ResposeCode null.
            var result = service.GetNotifications("1", "not-a-number", "k");

            Assert.Null(result.ResposeCode);
            Assert.Equal("DalsaNo.UserAccountBal", Db.Scalar("SELECT File FROM ExceptionLog WHERE Id > @p0 AND MethodName = 'GetNotifications'", last));
        }
    }
}
