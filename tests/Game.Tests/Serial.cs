using Xunit;

// The game keeps static singletons (MNUI.instance, MNUserData.instance, ...): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
