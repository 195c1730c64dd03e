/*
 * Queues scrolling messages per cell and spawns them one at a time, at least half a second apart
 * per cell, so texts on the same cell do not start together. Messages arrive over the message bus,
 * and Update spawns from each ready queue. Park switches show or hide all current texts and decide
 * whether new ones start hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using UnityEngine;

public class ScrollingTextManager : MonoBehaviour {

    private const float PauseTime = 0.5f;
    
    private IMessageBus _messageBus;
    public Camera GameCamera;
    public Camera UiCamera;
    public UnityEngine.Object TextPrefab;

    private Dictionary<Cell, float> _times;
    private Dictionary<Cell, Queue<ShowScrollingMessageMessage>> _queues;
    private bool _hideSpawnedTexts;

    public void Awake() {
        _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        _messageBus.Subscribe<ShowScrollingMessageMessage>(OnShowScrollingMessage);
        _messageBus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
        _times = new Dictionary<Cell, float>();
        _queues = new Dictionary<Cell, Queue<ShowScrollingMessageMessage>>();
    }

    public void Update() {
        if (_queues.Keys.Count > 0) {
            var currentTime = Time.time;
            // Iterates over a copy of the keys because emptied queues are removed inside the loop.
            // Their last spawn times are kept, so the pause still applies to the next message.
            foreach (var cell in _queues.Keys.ToArray()) {
                if (_queues[cell].Count == 0) {
                    _queues.Remove(cell);
                    continue;
                }
                
                if (!_times.ContainsKey(cell)) {
                    // The minimum float lets a cell's first message spawn on the first check.
                    _times[cell] = float.MinValue;
                }

                // Three messages queued on one cell at 10 s spawn at about 10, 10.5 and 11 s,
                // depending on frame times.
                if (_times[cell] + PauseTime > currentTime) {
                    continue;
                }

                SpawnMessage(_queues[cell].Dequeue());
                _times[cell] = currentTime;
            }
        }
    }

    private void OnParkSwitched(ParkSwitchedMessage m) {
        // Texts are fully visible in the player's own park and hidden in any other.
        SetAlpha(m.IsOwn ? 1 : 0);
        _hideSpawnedTexts = !m.IsOwn;
    }

    private void OnShowScrollingMessage(ShowScrollingMessageMessage obj) {
        EnqueueMessage(obj);
    }

    private void EnqueueMessage(ShowScrollingMessageMessage message) {
        if (!_queues.ContainsKey(message.State.Cell)) {
            _queues.Add(message.State.Cell, new Queue<ShowScrollingMessageMessage>());
        } 
        _queues[message.State.Cell].Enqueue(message);
    }

    private void SpawnMessage(ShowScrollingMessageMessage obj) {
        var go = (GameObject)Instantiate(TextPrefab);
        go.transform.parent = transform;
        go.GetComponent<ScrollingTextBehavior>().Init(obj, GameCamera, UiCamera);
        if (_hideSpawnedTexts) {
            go.GetComponent<UILabel>().alpha = 0;
        }
    }

    private void SetAlpha(float alpha) {
        var texts = GetComponentsInChildren<UILabel>();
        foreach (var uiLabel in texts) {
            uiLabel.alpha = alpha;
        }
    }
}
