using Xunit;

// The game keeps its state in singletons and statics, as under Unity: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
