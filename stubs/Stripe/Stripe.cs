// Stand-in for the Stripe billing client. Billing cannot be reached from here, and the served
// Stripe.net lacks the older API the payment code calls, so this holds just the members that
// CreditCardPayment and ParkingCreditCardPayment call. It answers unpaid: a charge never
// succeeds unless a test's own call sets ChargeService.StatusForTests.
using System;

namespace Stripe
{
    public static class StripeConfiguration
    {
        internal static string ApiKey { get; private set; }

        public static void SetApiKey(string apiKey)
        {
            ApiKey = apiKey;
        }
    }

    public class CreditCardOptions
    {
        public string Number { get; set; }
        public long? ExpYear { get; set; }
        public long? ExpMonth { get; set; }
        public string Cvc { get; set; }
    }

    public class TokenCreateOptions
    {
        public CreditCardOptions Card { get; set; }
    }

    public class Token
    {
        public string Id { get; set; }
    }

    public class TokenService
    {
        /// <summary>
        /// A token stands for the card; without an API key or a card number there is none.
        /// </summary>
        public Token Create(TokenCreateOptions options)
        {
            // Any non-empty key passes here; Stripe itself answers a request made with an unknown
            // key with an authentication error.
            if (string.IsNullOrEmpty(StripeConfiguration.ApiKey))
                throw new StripeException("api_key_missing", "No API key provided.");
            string number = options.Card?.Number ?? "";
            // Only a number shorter than four characters is refused, and expiry month, year and
            // CVC are never read, whereas Stripe rejects a card number or expiry it finds invalid
            // when the token is created.
            if (number.Length < 4)
                throw new StripeException("incorrect_number", "Your card number is incorrect.");
            Token token = new Token { Id = "tok_" + Guid.NewGuid().ToString("N") };
            TokenStore.Cards[token.Id] = number.Substring(number.Length - 4);
            return token;
        }
    }

    public class CustomerCreateOptions
    {
        public string Email { get; set; }
        public string SourceToken { get; set; }
    }

    public class Customer
    {
        public string Id { get; set; }
    }

    public class CustomerService
    {
        public Customer Create(CustomerCreateOptions options)
        {
            if (options.SourceToken == null || !TokenStore.Cards.ContainsKey(options.SourceToken))
                throw new StripeException("resource_missing", "No such token: " + options.SourceToken);
            string id = "cus_" + Guid.NewGuid().ToString("N");
            TokenStore.Cards[id] = TokenStore.Cards[options.SourceToken];
            return new Customer { Id = id };
        }
    }

    public class ChargeCreateOptions
    {
        public long? Amount { get; set; }
        public string Description { get; set; }
        public string Currency { get; set; }
        public string CustomerId { get; set; }
    }

    public class ChargePaymentMethodDetailsCard
    {
        public string Last4 { get; set; }
    }

    public class ChargePaymentMethodDetails
    {
        public ChargePaymentMethodDetailsCard Card { get; set; }
    }

    public class Charge
    {
        public string Id { get; set; }
        public string Status { get; set; }
        public string ReceiptUrl { get; set; }
        public ChargePaymentMethodDetails PaymentMethodDetails { get; set; }
    }

    public class ChargeService
    {
        /// <summary>
        /// The status every new charge gets. It stays "failed" (unpaid) unless a test sets it.
        /// </summary>
        public static string StatusForTests { get; set; } = "failed";

        public Charge Create(ChargeCreateOptions options)
        {
            if (options.CustomerId == null || !TokenStore.Cards.ContainsKey(options.CustomerId))
                throw new StripeException("resource_missing", "No such customer: " + options.CustomerId);
            if (options.Amount == null || options.Amount <= 0)
                throw new StripeException("amount_too_small", "Amount must be at least 1.");
            string id = "ch_" + Guid.NewGuid().ToString("N");
            return new Charge
            {
                Id = id,
                Status = StatusForTests,
                ReceiptUrl = "receipt/" + id,
                PaymentMethodDetails = new ChargePaymentMethodDetails { Card = new ChargePaymentMethodDetailsCard { Last4 = TokenStore.Cards[options.CustomerId] } }
            };
        }
    }

    static class TokenStore
    {
        public static readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> Cards = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
    }

    public class StripeError
    {
        public string Code { get; set; }
    }

    public class StripeException : Exception
    {
        public StripeError StripeError { get; set; }

        public StripeException(string code, string message) : base(message)
        {
            StripeError = new StripeError { Code = code };
        }
    }
}
