// The tests run one after another: the Mono test host has crashed when several ran in parallel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
