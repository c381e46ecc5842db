// Mono 6.8 crashes now and then when test classes load assemblies side by side: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
