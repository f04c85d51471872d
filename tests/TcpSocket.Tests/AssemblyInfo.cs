// The test classes run one after another: the Mono test host crashed (SIGSEGV) now and then as they started side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
