/*
 * Runs an async body over every item with limited concurrency, in two ways. ParallelForEachAsync
 * splits the source into dop partitions that take items from the shared source as they go. Each
 * partition awaits one body at a time, so at most dop bodies run at once; dop must be at least 1.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks.Dataflow;

namespace System;

public static class EnumerableExtensions
{
    public static Task ParallelForEachAsync<T>(this IEnumerable<T> source, int dop, Func<T, Task> body)
    {
        return Task.WhenAll(
            from partition in Partitioner.Create(source).GetPartitions(dop).AsParallel()
            select ProcessPartition(partition));

        async Task ProcessPartition(IEnumerator<T> partition)
        {
            using (partition)
                while (partition.MoveNext())
                    await body(partition.Current);
        }
    }

    public static Task AsyncParallelForEach<T>(
        this IEnumerable<T> source,
        Func<T, Task> body,
        int maxDegreeOfParallelism = DataflowBlockOptions.Unbounded,
        TaskScheduler? scheduler = null)
    {
        var options = new ExecutionDataflowBlockOptions
        {
            MaxDegreeOfParallelism = maxDegreeOfParallelism
        };
        if (scheduler != null)
            options.TaskScheduler = scheduler;

        // The block awaits each returned task, so MaxDegreeOfParallelism limits how many bodies
        // run at once. After Complete, Completion finishes once every posted item is done, or
        // faults when a body throws.
        var block = new ActionBlock<T>(body, options);

        foreach (var item in source)
            block.Post(item);

        block.Complete();

        return block.Completion;
    }
}
