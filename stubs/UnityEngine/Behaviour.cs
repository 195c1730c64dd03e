// Stand-in for UnityEngine.Behaviour: a component that can be enabled/disabled (drives Awake/OnEnable/OnDisable).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool _awoken, _live, _started;

        public bool enabled
        {
            get { return _enabled; }
            set { if (_enabled == value) return; _enabled = value; Refresh(); }
        }

        // Brings Awake/OnEnable/OnDisable in line with the current enabled/active state.
        internal void Refresh()
        {
            if (_destroyed || (object)gameObject == null) return;
            if (!_awoken && gameObject.activeInHierarchy)
            {
                _awoken = true;
                FrameLoop.Send(this, "Awake");
                if (_destroyed) return;
            }
            bool active = gameObject.activeInHierarchy;
            bool live = _awoken && _enabled && active;
            if (live != _live)
            {
                _live = live;
                FrameLoop.Send(this, live ? "OnEnable" : "OnDisable");
            }
            if (!active) FrameLoop.StopCoroutines(this, null);
        }
    }
}
