using Xunit;

// Under Mono the WinForms, WCF and remoting tests share one thread pool and one X display: run the test classes one
// after another, so no test's waits time out behind another's work.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
