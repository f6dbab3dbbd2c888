using Xunit;

// Windows Forms under Mono shares one driver, so the window tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
