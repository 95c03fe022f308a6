using Xunit;

// Quartz keeps its schedulers in one process-wide repository, so test classes that start them
// must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
