using System.Threading.Tasks;

namespace MoonGlasses.Utils;

public static class TaskEx
{
    // Await two tasks together
    public static async Task<(T0, T1)> WhenAll<T0, T1>(Task<T0> task0, Task<T1> task1)
    {
        await Task.WhenAll(task0, task1).ConfigureAwait(false); // Wait for both tasks to complete
        // Both tasks have finished here, so Result does not block; a fault or cancellation already
        // threw at the await above.
        return (task0.Result, task1.Result); // Return their results as a tuple
    }

    // Await three tasks together
    public static async Task<(T0, T1, T2)> WhenAll<T0, T1, T2>(Task<T0> task0, Task<T1> task1, Task<T2> task2)
    {
        await Task.WhenAll(task0, task1, task2).ConfigureAwait(false); // Wait for all tasks to complete
        return (task0.Result, task1.Result, task2.Result); // Return their results as a tuple
    }

    // Extension for ValueTupleAwaiter for two tasks
    public static System.Runtime.CompilerServices.TaskAwaiter<(T1, T2)> GetAwaiter<T1, T2>(
        this (Task<T1>, Task<T2>) tasks)
    {
        // Makes a tuple of tasks awaitable, so var (a, b) = await (t0, t1); waits for both and
        // deconstructs the results.
        return WhenAll(tasks.Item1, tasks.Item2).GetAwaiter();
    }

    // Extension for ValueTupleAwaiter for three tasks
    public static System.Runtime.CompilerServices.TaskAwaiter<(T1, T2, T3)> GetAwaiter<T1, T2, T3>(
        this (Task<T1>, Task<T2>, Task<T3>) tasks)
    {
        return WhenAll(tasks.Item1, tasks.Item2, tasks.Item3).GetAwaiter();
    }
}
