using Xunit;

// The program keeps its container, settings and host in statics: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
