// The engine stand-in is static: one game at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
