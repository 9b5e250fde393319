// Stand-in for the Plugin.StoreReview package, which no registry here serves. There is no app store
// on this device: a review request writes a line to the device log (stdout) and completes.
using System;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    public interface IStoreReview
    {
        Task RequestReview(bool testMode);
    }

    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new StoreReviewImplementation();
    }

    class StoreReviewImplementation : IStoreReview
    {
        public Task RequestReview(bool testMode)
        {
            Console.WriteLine($"StoreReview: review requested (testMode {testMode}); no store on this device");
            return Task.CompletedTask;
        }
    }
}
