using Xunit;

// The managers under test keep the program's state in static members, as the program does:
// the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
