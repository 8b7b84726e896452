// The engine stand-in is one global player loop: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
