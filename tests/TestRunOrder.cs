using Xunit;

// The UnityEngine stand-in's frame loop, its log events and CalnoDex are one per process: the test
// classes of every area drive them, so no two tests run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
