/*
 * Routes Event objects to subscribers by topic. Each subscriber registers per Topic, and Publish
 * calls OnEvent on every subscriber of the event's topic, in the order they subscribed. As a
 * Provider, its lifecycle hooks do nothing.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;

public class MessageBus : Provider
{
    public enum Topic
    {
        // Block
        BLOCK_PLACE,
        BLOCK_DESTROY,
        BLOCK_LEVELUP,
        BLOCKS_MERGE,

        EIGHT_EXPLODE,

        // Word
        WORD_FOUND,

        // Piece
        PIECE_DROP,
        PIECE_PLACE,
        PIECE_SPAWN,
        PIECE_ROTATE,

        MERGE_CHAIN_END,

        BOOSTER_PIECE_REPLACE,
        TUTORIAL_END,

        // Game
        SCORE_UPDATE,
        GAME_END,
        GAME_PAUSE,
        GAME_RESTART,
        GAME_GO_HOME
    }

    public interface Subscriber
    {
        void OnEvent(Event anEvent);
    }

    public class Event
    {
        public Event(Topic topic, object origin = null, IDictionary<string, object> data = null)
        {
            this.topic = topic;
            this.origin = origin;
            this.data = data;
        }

        public Topic topic;
        public object origin;
        public IDictionary<string, object> data;
    }

    private readonly Dictionary<Topic, List<Subscriber>> subscribers;

    public MessageBus()
    {
        subscribers = new Dictionary<Topic, List<Subscriber>>();

        // Pre-filling a list for every Topic lets Subscribe, Unsubscribe and Publish index the
        // dictionary without checking for a missing key.
        foreach (Topic t in Topic.GetValues(typeof(Topic)))
        {
            subscribers.Add(t, new List<Subscriber>());
        }
    }

    public void Subscribe(Topic topic, Subscriber subscriber)
    {
        // Duplicates are not checked: subscribing twice delivers each event twice, and one
        // Unsubscribe then removes only one of the entries.
        subscribers[topic].Add(subscriber);
    }

    public void Unsubscribe(Topic topic, Subscriber subscriber)
    {
        subscribers[topic].Remove(subscriber);
    }

    public void Publish(Event anEvent)
    {
        // Iterating a copy lets a handler subscribe or unsubscribe during dispatch without
        // breaking the loop; such changes take effect from the next Publish.
        foreach (Subscriber s in new List<Subscriber>(subscribers[anEvent.topic]))
        {
            s.OnEvent(anEvent);
        }
    }

    public void Awake()
    {
    }

    public void Start()
    {
    }

    public void Destroy()
    {
    }
}
