using Xunit;

// The games keep their state in statics (contexts, the Cocos2D director) and in the folder that ZENVODOR_DATA_DIR names:
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
