/*
 * Spawns scrolling texts for ShowScrollingMessageMessage, with one queue per cell so that messages
 * on the same cell appear at least PauseTime apart. Messages are only enqueued when they arrive.
 * Update walks the queues, drops empty ones and spawns at most one message per ready cell,
 * instantiating the prefab under this object and initializing its behavior. A park switch hides or
 * shows existing texts through their alpha and decides whether new ones start hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;

public class ScrollingTextManager : MonoBehaviour
{
    public RectTransform RootCanvasRect;
    public GameObject TextPrefab;

    private IMessageBus _messageBus;
    /// <summary>
    /// Last spawn time per cell. Entries outlive their queues, so the pause still applies to a
    /// cell's next message.
    /// </summary>
    private Dictionary<Cell, float> _times;
    private Dictionary<Cell, Queue<ShowScrollingMessageMessage>> _queues;
    private const float PauseTime = 0.5f;

    private bool _hideSpawnedTexts = false;

    public void Awake()
    {
        _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        _messageBus.Subscribe<ShowScrollingMessageMessage>(OnShowScrollingMessage);
        _messageBus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
        _times = new Dictionary<Cell, float>();
        _queues = new Dictionary<Cell, Queue<ShowScrollingMessageMessage>>();
        
    }

    public void Update()
    {
        var now = Time.time;

        if (_queues.Keys.Count > 0)
        {
            // Iterates over a copy, because empty queues are removed from the dictionary inside
            // the loop.
            foreach (var cell in _queues.Keys.ToArray())
            {
                if (_queues[cell].Count == 0)
                {
                    _queues.Remove(cell);
                    continue;
                }

                if (!_times.ContainsKey(cell))
                {
                    // initially allow to show message
                    _times[cell] = float.MinValue;
                }
                
                // check timeout
                if (_times[cell] + PauseTime > now)
                {
                    // Example: after a spawn at 10.0 s, this cell is skipped until Time.time
                    // reaches 10.5 s.
                    continue;
                }
                
                // At most one message per cell per frame.
                SpawnMessage(_queues[cell].Dequeue());
                _times[cell] = now;
            }
        }
    }

    private void OnParkSwitched(ParkSwitchedMessage m)
    {
        // Texts are fully visible in the player's own park and fully hidden in any other.
        SetAlpha(m.IsOwn ? 1 : 0);
        _hideSpawnedTexts = !m.IsOwn;
    }

    void OnShowScrollingMessage(ShowScrollingMessageMessage obj)
    {
        EnqueueMessage(obj);
    }

    private void EnqueueMessage(ShowScrollingMessageMessage message)
    {
        if (!_queues.ContainsKey(message.State.Cell))
        {
            _queues.Add(message.State.Cell, new Queue<ShowScrollingMessageMessage>());
        }
        _queues[message.State.Cell].Enqueue(message);
    }

    private void SpawnMessage(ShowScrollingMessageMessage obj)
    {
        var textInstance = GameObject.Instantiate(TextPrefab);
        // Passing false keeps the prefab's local layout under this object.
        textInstance.transform.SetParent(this.transform, false);
        textInstance.GetComponent<ScrollingTextBehavior>().Init(obj, RootCanvasRect);
        
        // New texts spawned while hidden get zero alpha, which their Update keeps.
        if (_hideSpawnedTexts)
        {
            // Alpha is zeroed on the label directly as well. A text with zero fade time never
            // recolors itself in Update, so this is what hides it.
            textInstance.GetComponent<ScrollingTextBehavior>().Alpha = 0f;
            var originalcolor = textInstance.GetComponent<UnityEngine.UI.Text>().color;
            textInstance.GetComponent<UnityEngine.UI.Text>().color = new Color(originalcolor.r, originalcolor.g, originalcolor.b, 0f);
        }
    }

    void SetAlpha(float alpha)
    {
        // Only texts that are still children are reached. Labels that have destroyed themselves
        // were unparented first.
        var scrollingTextBehaviors = GetComponentsInChildren<ScrollingTextBehavior>();
        foreach (var each in scrollingTextBehaviors)
        {
            each.Alpha = alpha;
            var eachText = each.GetComponent<UnityEngine.UI.Text>();
            var color = eachText.color;
            eachText.color = new Color(color.r, color.g, color.b, alpha);
        }
    }

}
