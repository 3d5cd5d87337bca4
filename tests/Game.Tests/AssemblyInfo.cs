// エンジンの状態は static なので、テストは一つずつ走らせる
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
