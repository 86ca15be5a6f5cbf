using Xunit;

// The program's singletons (AppConfig, ServerManager, ServiceContainer.Default, the main window)
// are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
