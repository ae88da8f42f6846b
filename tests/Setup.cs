using Xunit;

// The engine stand-in, PlayerPrefs and the singletons are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
