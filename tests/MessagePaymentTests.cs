/*
 * Tests the assignments service's party messaging and payment operations in process against the
 * database. Party builds a party with two places and fixed charges, so each payment assertion can
 * trace its amounts back to those numbers. StripeCompany adds Stripe settings rows for a new
 * company. Card payments depend on the static Stripe.ChargeService.StatusForTests. While it is
 * failed they record nothing, and the test that sets succeeded puts failed back in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalsaNo.Services.AllAssignments;
using ShuttleQEntities;
using Xunit;

namespace Tests
{
    public class MessagePaymentTests
    {
        readonly IAllAssignments service = new AllAssignments();

        static long Count(string sql, params object[] values)
        {
            return Convert.ToInt64(Db.Scalar(sql, values));
        }

        static int Party(int company, string code)
        {
            // Both places are named after the code, so they differ between parties of one company.
            int party = Db.NewParty(company, code, Db.NewPlace(company, code + " hotel"), Db.NewPlace(company, code + " airport"), typeId: 12);
            // The charges add up: 40 trip + 3.20 tax + 2 fee + 6 gratuity = 51.20, the TotalCharge
            // that the payment messages quote.
            Db.Execute("UPDATE Party SET TripCharge = 40, Tax = 3.20, ServiceFee = 2, Gratuiaty = 6, TotalCharge = 51.20, Email = 'guest@example.test' WHERE PartyId_Pk = @p0", party);
            return party;
        }

        [Fact]
        public void SendMessageAnswersSentButNoTextGoesOutWithoutAPackage()
        {
            int company = Db.NewCompany(out string key);
            int party = Party(company, "SM1");
            var item = new List<Parties> { new Parties { PartyId = party, Code = "SM1", FirstName = "Ann", PhoneNumber = "555-0199", Email = "guest@example.test" } };

            // The text is URL-encoded, with %20 for a space. The company has no package, so the
            // call answers 1 yet stores no text and adds no package.
            var result = service.SendMessage(item, "Hi%20::p::", company.ToString(), "Android", key, "party", "0", "desk", "0", "1", "1");

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM TX_Message WHERE companyId = @p0", company));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM CompanyPackage WHERE CompanyId_Fk = @p0", company));
        }

        [Fact]
        public void PartyMsgConvergationListsThePartysMessagesOfTheCompany()
        {
            int company = Db.NewCompany(out string key);
            int party = Party(company, "MC1"), other = Party(company, "MC2");
            // The third row belongs to the other party of the same company and must not be listed.
            Db.Execute("INSERT INTO TX_Message (`From`, `To`, Message, PartyId_Fk, companyId, CreatedDate) VALUES ('desk', '555-0199', 'On our way', @p0, @p2, '2026-01-01 09:00'), ('555-0199', 'desk', 'Thanks', @p0, @p2, '2026-01-01 09:05'), ('desk', '555-0100', 'Other party', @p1, @p2, '2026-01-01 09:01')", party, other, company);

            var result = service.PartyMsgConvergation(company, party, "555-0199", "Be there soon", "desk", "Android", key);

            Assert.Equal("1", result.ResposeCode);
            // Only this party's two messages come back, in the order of their times.
            Assert.Equal(new[] { "On our way", "Thanks" }, result.data.Select(m => m.Message));
            Assert.Equal("Company " + key, result.data[0].CompanyName);
            // There are still three rows, so the text passed to the call is not stored as a new
            // message.
            Assert.Equal(3, Count("SELECT COUNT(*) FROM TX_Message WHERE companyId = @p0", company));
        }

        [Fact]
        public void PartyMsgConvergationAnswers117ForAWrongKeyOrNoMessages()
        {
            int company = Db.NewCompany(out string key);
            int party = Party(company, "MC3");
            Db.Execute("INSERT INTO TX_Message (Message, PartyId_Fk, companyId) VALUES ('Hello', @p0, @p1)", party, company);

            Assert.Equal("117", service.PartyMsgConvergation(company, party, "", "", "desk", "Android", "wrong-key").ResposeCode);
            // MC4 is a fresh party with no messages.
            Assert.Equal("117", service.PartyMsgConvergation(company, Party(company, "MC4"), "", "", "desk", "Android", key).ResposeCode);
        }

        [Fact]
        public void UpdatePartyPaymentStatusSetsTheOptionAndRecordsThePayment()
        {
            int company = Db.NewCompany(out string key);
            int party = Party(company, "PS1");

            // Option 55 is recorded as an Account payment. The party keeps the option and the
            // account reference, the transaction row has type R with trip charge 40.00 and tax
            // 3.20, and the party history quotes the total 51.20.
            var result = service.UpdatePartyPaymentStatus("55", "PS1", company.ToString(), "ACC-9", "Android", "desk", key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal("55/ACC-9", Db.Scalar("SELECT CONCAT(PaymentOption, '/', AccountRefNumber) FROM Party WHERE PartyId_Pk = @p0", party));
            Assert.Equal("R/Account/40.00/3.20", Db.Scalar("SELECT CONCAT(RecordType, '/', PaymentOption, '/', OriginalCharge, '/', taxAmount) FROM PaymentTransactionHistory WHERE PartyId_Fk = @p0", party));
            Assert.Equal("Account Payment for the amount of $51.20 is done by desk From Android Mobile ", Db.Scalar("SELECT Message FROM PartyHistory WHERE PartyId_Fk = @p0", party));
        }

        [Fact]
        public void UpdatePartyPaymentStatusRefusesAnUnknownOptionKeyOrCode()
        {
            int company = Db.NewCompany(out string key);
            int party = Party(company, "PS2");

            // 99 is refused with 106, a wrong key with 103, and an unknown party code with no
            // response code at all.
            Assert.Equal("106", service.UpdatePartyPaymentStatus("99", "PS2", company.ToString(), "", "Android", "desk", key).ResposeCode);
            Assert.Equal("103", service.UpdatePartyPaymentStatus("57", "PS2", company.ToString(), "", "Android", "desk", "wrong-key").ResposeCode);
            Assert.Null(service.UpdatePartyPaymentStatus("57", "NO-SUCH", company.ToString(), "", "Android", "desk", key).ResposeCode);
            // 58 is the option the party starts with, and none of the three calls changed it or
            // wrote history.
            Assert.Equal(58, Convert.ToInt32(Db.Scalar("SELECT PaymentOption FROM Party WHERE PartyId_Pk = @p0", party)));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM PaymentTransactionHistory WHERE PartyId_Fk = @p0", party) + Count("SELECT COUNT(*) FROM PartyHistory WHERE PartyId_Fk = @p0", party));
        }

        static StripePaymentDetails Card()
        {
            return new StripePaymentDetails { Email = "guest@example.test", CreditCardNo = "4242424242424242", ExpMonth = 12, ExpYear = 2030, Cvv = "123", Currency = "usd", AddlGratuiaty = "2.50" };
        }

        static int StripeCompany(out string key)
        {
            int company = Db.NewCompany(out key);
            // Both Stripe keys are AppSettings rows for this company only.
            Db.Execute("INSERT INTO AppSettings (CompanyId_Fk, Type, Name, Value) VALUES (@p0, 'Stripe', 'PublicKey', 'pk_local'), (@p0, 'Stripe', 'SecretKey', 'sk_local')", company);
            return company;
        }

        [Fact]
        public void CreditCardPaymentThatIsNotPaidRecordsNothing()
        {
            int company = StripeCompany(out string key);
            int party = Party(company, "CC1");

            var result = service.CreditCardPayment("56", Card(), "CC1", company.ToString(), "Android", "desk", key);

            // With the status left at failed the charge is not paid: there is no response code, no
            // payment rows are written, and the option stays 58.
            Assert.Null(result.ResposeCode);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM PaymentDetails WHERE PartyId_Fk = @p0", party) + Count("SELECT COUNT(*) FROM PaymentTransactionHistory WHERE PartyId_Fk = @p0", party));
            Assert.Equal(58, Convert.ToInt32(Db.Scalar("SELECT PaymentOption FROM Party WHERE PartyId_Pk = @p0", party)));
        }

        [Fact]
        public void CreditCardPaymentThatIsPaidRecordsTheCardPayment()
        {
            int company = StripeCompany(out string key);
            int party = Party(company, "CC2");
            // The static status is shared by every test. It is set only around the one call and
            // restored in finally even if the assertion fails.
            Stripe.ChargeService.StatusForTests = "succeeded";
            try
            {
                Assert.Equal("1", service.CreditCardPayment("56", Card(), "CC2", company.ToString(), "Android", "desk", key).ResposeCode);
            }
            finally
            {
                Stripe.ChargeService.StatusForTests = "failed";
            }

            // The extra 2.50 gratuity from the card details is saved on the party as well as on
            // the transaction.
            Assert.Equal("56/2.50", Db.Scalar("SELECT CONCAT(PaymentOption, '/', AddlGratuiaty) FROM Party WHERE PartyId_Pk = @p0", party));
            // PaymentDetails holds the TotalCharge 51.20, without the 2.50 extra gratuity, and
            // 4242 as the card number.
            Assert.Equal("51.20/4242", Db.Scalar("SELECT CONCAT(Amount, '/', CardNumber) FROM PaymentDetails WHERE PartyId_Fk = @p0", party));
            Assert.Equal("Credit/2.50", Db.Scalar("SELECT CONCAT(PaymentOption, '/', AddlGratuiaty) FROM PaymentTransactionHistory WHERE PartyId_Fk = @p0", party));
        }
    }
}
