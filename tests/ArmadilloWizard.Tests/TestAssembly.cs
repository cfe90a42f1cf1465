using Xunit;

// The tests share process-wide singletons (the theme manager, the logger) and one X display: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
