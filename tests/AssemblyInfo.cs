// The engine stand-in is one shared world, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
