using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using Xunit;

namespace Quatatia.Tests
{
    public class CoreServiceTests
    {
        public interface IRepo { }
        public interface IRepoAlias { }
        /// <summary>
        /// One class behind both interfaces, so the alias must resolve to the same singleton as
        /// IRepo.
        /// </summary>
        public class Repo : IRepo, IRepoAlias { }

        public class Consumer
        {
            public Consumer(IRepoAlias repo, IMessageBus bus) { Repo = repo; Bus = bus; }
            public IRepoAlias Repo;
            public IMessageBus Bus;
        }

        public class Popup : MessageBase { public Popup(object sender) : base(sender) { } }
        public class TextPopup : Popup { public TextPopup(object sender) : base(sender) { } }

        public class Ping : MessageBase { public Ping(object sender) : base(sender) { } }

        public class Service : InitializableService
        {
            private readonly InitPriority _priority;
            private readonly bool _async;
            private readonly List<string> _log;
            public IInitializable[] Needs = new IInitializable[0];
            public int Pings;

            public Service(IMessageBus bus, string name, InitPriority priority, bool async, List<string> log) : base(bus)
            {
                Name = name; _priority = priority; _async = async; _log = log;
            }

            public string Name;
            public override InitPriority Priority { get { return _priority; } }
            protected override IEnumerable<IInitializable> Dependencies { get { return Needs; } }

            protected override void InitializeSelf()
            {
                _log.Add("start " + Name);
                // Registered for cleanup, so de-initialization drops it and later pings no longer
                // count.
                AddSubscribtionForCleanup(_bus.Subscribe<Ping>(m => Pings++));
                // An async service stays uninitialized until Complete, and services that need it
                // wait.
                if (!_async) IsInitializedSelf = true;
            }

            protected override void DeInitializeSelf() { _log.Add("stop " + Name); }

            // Stands for the server answer arriving later.
            public void Complete() { IsInitializedSelf = true; }
        }

        [Fact]
        public void Container_InjectsThroughAlias_AndRaisesActivatedOncePerCreatedObject()
        {
            var container = new ServiceManager();
            var activated = new List<object>();
            // Records each object the container creates, in creation order.
            container.Activated += activated.Add;
            container.RegisterSingleton<IRepo, Repo>();
            container.RegisterAlias<IRepoAlias, IRepo>();
            container.RegisterSingleton<IMessageBus, MessageBus>();
            container.RegisterPerRequest<Consumer, Consumer>();

            var first = container.GetService<Consumer>();
            var second = container.GetService<Consumer>();

            Assert.NotSame(first, second);
            Assert.Same(container.GetService<IRepo>(), first.Repo);
            Assert.Same(first.Repo, second.Repo);
            Assert.Same(first.Bus, second.Bus);
            // Dependencies come before the object needing them, and singletons appear once: Repo,
            // Bus, then each Consumer.
            Assert.Equal(new object[] { first.Repo, first.Bus, first, second }, activated);
        }

        [Fact]
        public void Bus_DeliversByTypeArgument_AndTokenDisposeUnsubscribes()
        {
            var bus = new MessageBus();
            var got = new List<string>();
            bus.Subscribe<Popup>(m => got.Add("popup"));
            var token = bus.Subscribe<TextPopup>(m => got.Add("text"));

            // Delivery goes by the type argument, so only the Popup subscriber hears this one.
            bus.Publish<Popup>(new TextPopup(this));
            // The type argument is inferred as TextPopup, so only the TextPopup subscriber hears
            // this.
            bus.Publish(new TextPopup(this));
            token.Dispose();
            bus.Publish(new TextPopup(this));

            Assert.Equal(new[] { "popup", "text" }, got);
        }

        [Fact]
        public void Initializer_StartsByPriorityAfterDependencies_AndAnnouncesWhenTheLastOneStarted()
        {
            var bus = new MessageBus();
            var log = new List<string>();
            var done = 0;
            bus.Subscribe<AllInitializedMessage>(m => done++);
            var loca = new Service(bus, "loca", InitPriority.BASIC_SERVICES, true, log);
            var payment = new Service(bus, "payment", InitPriority.PreInit, false, log) { Needs = new IInitializable[] { loca } };
            var late = new Service(bus, "late", InitPriority.Low, true, log);
            var early = new Service(bus, "early", InitPriority.Highest, true, log);
            var initializer = new ApplicationInitializer(bus);
            // Registered out of order, so the start order below comes from priority and
            // dependencies alone.
            initializer.RegisterInitializable(late, 0);
            initializer.RegisterInitializable(payment, 0);
            initializer.RegisterInitializable(early, 0);
            initializer.RegisterInitializable(loca, 0);

            initializer.InitializeAll();
            // loca (BASIC_SERVICES) starts before early (Highest), and payment waits for loca
            // although it is PreInit.
            Assert.Equal(new[] { "start loca", "start early", "start late" }, log);
            Assert.False(initializer.AllInitialized);

            // Completing loca starts payment within this call, and the AllInitializedMessage goes
            // out once.
            loca.Complete();
            Assert.Equal("start payment", log[3]);
            Assert.True(initializer.AllInitialized);
            Assert.Equal(1, done);
        }

        [Fact]
        public void DeInitialization_DropsCleanupSubscriptions()
        {
            var bus = new MessageBus();
            var log = new List<string>();
            var service = new Service(bus, "s", InitPriority.NORMAL, false, log);
            var initializer = new ApplicationInitializer(bus);
            initializer.RegisterInitializable(service, 0);
            initializer.InitializeAll();
            // Counted, since the service is subscribed.
            bus.Publish(new Ping(this));

            // De-initialization runs DeInitializeSelf and drops the cleanup subscription, so the
            // next ping is not counted.
            bus.Publish(new DeInitializeApplicationMessage(this));
            bus.Publish(new Ping(this));

            Assert.Equal(1, service.Pings);
            Assert.False(service.IsInitialized);
            Assert.Equal(new[] { "start s", "stop s" }, log);
        }
    }
}
