using Xunit;

// The engine stand-in keeps static state (objects, time, prefs), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
