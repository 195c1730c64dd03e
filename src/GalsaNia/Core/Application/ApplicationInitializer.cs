using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Runs the initialization phases, one per InitPriority value from first to last. Entering a
    /// phase calls InitPhase(phase) on every registered service, then starts (Initialize) the
    /// services of that priority in registration order. A service whose dependencies are not yet
    /// initialized is started as soon as they are (InitializableService reports completion, other
    /// IInitializables are polled on update); a dependency with a later priority is started early
    /// for its dependent. Phases do not wait for services to finish: several managers never report
    /// completion. When every phase has run and every service has been started, AllInitialized is
    /// set and AllInitializedMessage published. DeInitializeApplicationMessage de-initializes every
    /// service in reverse order; InitializeAll starts them again.
    /// </summary>
    public class ApplicationInitializer : IInitializer, IUpdatable
    {
        private class Entry
        {
            public IInitializable Item;
            public int Order;
            public int Index;
        }

        private static readonly InitPriority[] Phases = (InitPriority[])Enum.GetValues(typeof(InitPriority));

        private readonly IMessageBus _bus;
        private readonly List<Entry> _entries = new List<Entry>();
        private readonly HashSet<IInitializable> _started = new HashSet<IInitializable>();
        private bool _running;
        private int _phase = -1;
        private bool _stepping;
        private bool _stepAgain;

        public ApplicationInitializer(IMessageBus bus)
        {
            _bus = bus;
            _bus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApplication);
        }

        public bool AllInitialized { get; private set; }

        public void RegisterInitializable(IInitializable initializable, int order)
        {
            _entries.Add(new Entry { Item = initializable, Order = order, Index = _entries.Count });
            var service = initializable as InitializableService;
            if (service != null)
            {
                service.InitializedChanged += OnInitializedChanged;
            }

            // A service created after InitializeAll is started in the current phase.
            if (_running || AllInitialized)
            {
                Step();
            }
        }

        public void InitializeAll()
        {
            AllInitialized = false;
            _running = true;
            _phase = -1;
            _started.Clear();
            Step();
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        /// <summary>
        /// Polls for dependencies that cannot report their completion.
        /// </summary>
        public bool TimedUpdate(float dtime)
        {
            if (_running)
            {
                Step();
            }
            return true;
        }

        private void OnInitializedChanged(InitializableService service)
        {
            if (_running || AllInitialized)
            {
                Step();
            }
        }

        private List<IInitializable> Ordered()
        {
            return _entries.OrderBy(each => each.Item.Priority).ThenBy(each => each.Order).ThenBy(each => each.Index)
                .Select(each => each.Item).ToList();
        }

        private static IEnumerable<IInitializable> DependenciesOf(IInitializable item)
        {
            var service = item as InitializableService;
            return service == null ? Enumerable.Empty<IInitializable>() : service.GetDependencies().Where(each => each != null);
        }

        private void Step()
        {
            // Completions reported while a step runs are picked up by the running step.
            if (_stepping)
            {
                _stepAgain = true;
                return;
            }

            _stepping = true;
            try
            {
                do
                {
                    _stepAgain = false;
                    if (_running)
                    {
                        while (_phase < Phases.Length - 1)
                        {
                            _phase++;
                            foreach (var item in Ordered())
                            {
                                item.InitPhase(Phases[_phase]);
                            }
                            StartReady();
                        }
                    }
                    StartReady();

                    if (_running && Ordered().All(each => _started.Contains(each)))
                    {
                        _running = false;
                        AllInitialized = true;
                        _bus.Publish(new AllInitializedMessage(this));
                    }
                }
                while (_stepAgain);
            }
            finally
            {
                _stepping = false;
            }
        }

        /// <summary>
        /// Starts, until nothing changes, every service due by the current phase (or needed by one)
        /// whose dependencies are initialized.
        /// </summary>
        private void StartReady()
        {
            if (_phase < 0)
            {
                return;
            }

            bool progress = true;
            while (progress)
            {
                progress = false;
                foreach (var item in Due(Phases[_phase]))
                {
                    if (!_started.Contains(item) && DependenciesOf(item).All(each => each.IsInitialized))
                    {
                        _started.Add(item);
                        item.Initialize();
                        progress = true;
                    }
                }
            }
        }

        /// <summary>
        /// The services whose priority has been reached, each preceded by its dependencies
        /// (transitively).
        /// </summary>
        private List<IInitializable> Due(InitPriority phase)
        {
            var due = new List<IInitializable>();
            foreach (var item in Ordered().Where(each => each.Priority <= phase))
            {
                AddWithDependencies(item, due, new HashSet<IInitializable>());
            }
            return due;
        }

        private static void AddWithDependencies(IInitializable item, List<IInitializable> due, HashSet<IInitializable> visiting)
        {
            if (due.Contains(item) || !visiting.Add(item))
            {
                return;
            }
            foreach (var dependency in DependenciesOf(item))
            {
                AddWithDependencies(dependency, due, visiting);
            }
            due.Add(item);
        }

        private void OnDeInitializeApplication(DeInitializeApplicationMessage message)
        {
            _running = false;
            AllInitialized = false;
            _phase = -1;
            _started.Clear();

            var items = Ordered();
            items.Reverse();
            foreach (var item in items)
            {
                item.DeInitialize();
            }
        }
    }
}
