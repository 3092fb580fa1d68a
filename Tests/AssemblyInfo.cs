using Xunit;

// The engines of both programs are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
