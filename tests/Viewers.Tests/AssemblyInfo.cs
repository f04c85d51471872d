// The tests run one after another: Mono shadow-copies an assembly each time a thread first loads it, and two test
// classes loading the same one at once wrote the copy over each other while one was reading it (the host crashed).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
