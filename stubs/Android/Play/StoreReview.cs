// Stands in for Plugin.StoreReview: the store's review flow is not rebuilt, the request is printed.
namespace Plugin.StoreReview
{
    public interface IStoreReview { Task RequestReview(bool testMode); }

    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new StoreReview();

        private sealed class StoreReview : IStoreReview
        {
            public Task RequestReview(bool testMode)
            {
                Console.WriteLine("intent: store review");
                return Task.CompletedTask;
            }
        }
    }
}
