using Xunit;

// The test classes run one at a time: Mono can crash when several of them are created at once and load the
// same assemblies (LogicLab's and its device link's) on several threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
