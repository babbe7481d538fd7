// Stand-in for Mono.Android (not available here): Android.Content.BroadcastReceiver.
namespace Android.Content
{
    /// <summary>
    /// Receives the broadcast intents matching the filter it was registered with.
    /// </summary>
    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}
