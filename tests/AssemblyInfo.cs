using Xunit;

// The trace listeners, the trace level and the sound engine are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
