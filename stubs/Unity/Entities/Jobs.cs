// Stand-in for Unity.Jobs: jobs run at once, on the calling (main) thread, when scheduled, so a
// JobHandle is always complete.
namespace Unity.Jobs
{
    public struct JobHandle
    {
        public bool IsCompleted => true;
        public void Complete() { }
        public static JobHandle CombineDependencies(JobHandle job0, JobHandle job1) => default;
        public static JobHandle CombineDependencies(JobHandle job0, JobHandle job1, JobHandle job2) => default;
    }

    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    public static class IJobParallelForExtensions
    {
        /// <summary>Runs Execute for every index from 0 to arrayLength - 1 now, on one copy of the job.</summary>
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default) where T : struct, IJobParallelFor
        {
            Run(jobData, arrayLength);
            return default;
        }
        public static void Run<T>(this T jobData, int arrayLength) where T : struct, IJobParallelFor
        {
            IJobParallelFor job = jobData;
            for (int i = 0; i < arrayLength; i++) job.Execute(i);
        }
    }
}
