// The business library keeps static state (SessionHelper, ConfigurationHelper), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
