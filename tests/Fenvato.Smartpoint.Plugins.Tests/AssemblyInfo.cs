using Xunit;

// The host is one process-wide session (static events, shared container): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
