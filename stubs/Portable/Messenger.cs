// Stand-in for MvvmCross's Messenger plugin (MvvmCross.Plugin.Messenger): a hub that delivers each
// published message synchronously to the subscribers of its exact type.
using MvvmCross.Plugin;

namespace MvvmCross.Plugin.Messenger;

public enum MvxReference { Weak, Strong }

public abstract class MvxMessage
{
    protected MvxMessage(object sender) => Sender = sender ?? throw new ArgumentNullException(nameof(sender));

    public object Sender { get; }
}

public sealed class MvxSubscriptionToken : IDisposable
{
    private Action _dispose;

    public MvxSubscriptionToken(Guid id, Action disposeMe) => (Id, _dispose) = (id, disposeMe);

    public Guid Id { get; }

    /// <summary>Disposing the token ends its subscription.</summary>
    public void Dispose() => Interlocked.Exchange(ref _dispose, null)?.Invoke();
}

public interface IMvxMessenger
{
    MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
        where TMessage : MvxMessage;

    void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;

    void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
}

public class MvxMessengerHub : IMvxMessenger
{
    // Subscribers are held strongly whatever MvxReference says, until they are unsubscribed.
    private readonly Dictionary<Type, Dictionary<Guid, Action<MvxMessage>>> _subscriptions = new();

    public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
        where TMessage : MvxMessage
    {
        ArgumentNullException.ThrowIfNull(deliveryAction);
        var id = Guid.NewGuid();
        lock (_subscriptions)
        {
            if (!_subscriptions.TryGetValue(typeof(TMessage), out var byId))
                _subscriptions[typeof(TMessage)] = byId = new();
            byId[id] = message => deliveryAction((TMessage)message);
        }
        return new MvxSubscriptionToken(id, () => Remove(typeof(TMessage), id));
    }

    public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage
    {
        if (token != null) Remove(typeof(TMessage), token.Id);
    }

    private void Remove(Type messageType, Guid id)
    {
        lock (_subscriptions)
        {
            if (_subscriptions.TryGetValue(messageType, out var byId)) byId.Remove(id);
        }
    }

    /// <summary>Delivers on the publishing thread, to the subscribers present when publishing starts.</summary>
    public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
    {
        ArgumentNullException.ThrowIfNull(message);
        List<Action<MvxMessage>> deliveries;
        lock (_subscriptions)
        {
            deliveries = _subscriptions.TryGetValue(message.GetType(), out var byId) ? byId.Values.ToList() : new();
        }
        foreach (var deliver in deliveries) deliver(message);
    }
}

/// <summary>The Messenger plugin: loading it registers one hub as IMvxMessenger.</summary>
public class Plugin : IMvxPlugin
{
    public void Load() => Mvx.IoCProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
}
