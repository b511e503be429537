// The engine stand-in is one static player, as Unity is: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
