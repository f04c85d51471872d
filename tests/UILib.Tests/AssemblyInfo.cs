// The test classes run one after another: side by side, Mono's shadow copies of the assemblies were written by two at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
