using Xunit;

// The business layer keeps the user's rule flags in static fields, so tests that list parties
// for different users must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
