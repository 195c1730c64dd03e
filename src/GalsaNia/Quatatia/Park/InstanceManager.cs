/*
 * Holds the player's own park instance, created in the constructor, plus at most one friend park
 * instance, and tracks which one is current. Switch messages from the bus drive the changes. A
 * friend switch builds a new instance and makes it current only after its park manager finishes
 * initializing, while a switch back disposes the friend and shows the friends window after a
 * delay. The _switching flag makes both handlers ignore new requests while a switch is under way.
 * Each completed switch publishes ParkSwitchedMessage and a FocusMessage on the entrance cell.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Games.ZooMobile;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Core.Util;
using UnityEngine;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.Modules.Notifications.Messages;

namespace GalsaNia.Quatatia.Park {
	internal class InstanceManager : IInitializable, IInstanceManager
	{
		private readonly IMessageBus _messageBus;
		private readonly IGameEntityFactory _factory;
		private readonly ExecutionBatchManager _executionBatchManager;
		private readonly ParkService _parkService;
		private readonly IUserManager _userManager;
		private Instance _own;
		private Instance _friend;
		private Instance _current;
		private bool _switching;
		private readonly Cell _entranceCell;

		public InstanceManager(IMessageBus messageBus, IGameEntityFactory factory, ExecutionBatchManager executionBatchManager, 
		                       ParkService parkService, IUserManager userManager)
		{
			_messageBus = messageBus;
			_factory = factory;
			_executionBatchManager = executionBatchManager;
			_parkService = parkService;
			_userManager = userManager;

			// _own is still null here, so CreateInstance builds the own-park variant; the -1 park
			// id only reaches the friend park manager and is unused on this path.
			_own = CreateInstance(messageBus, factory, executionBatchManager, parkService, userManager, -1);
			_current = _own;
			
			messageBus.Subscribe<SwitchToFriendParkMessage>(OnSwitchToFriendPark);
			messageBus.Subscribe<SwitchToOwnParkMessage>(OnSwitchToOwnPark);
			
			_entranceCell = Cell.GetCell(74, 90);
		}

		public InitPriority Priority {
			get
			{
				return InitPriority.CORE;
			}
		}

		public virtual void InitPhase(InitPriority phase)
		{

		}
		
		public bool Switching
		{
			get
			{
				return _switching;
			}
		}

		private Instance CreateInstance(IMessageBus messageBus, IGameEntityFactory factory, 
		                                ExecutionBatchManager executionBatchManager, ParkService parkService, 
		                                IUserManager userManager, int parkId)
		{
			// The first call, made while _own is unset, gets EntityManager and
			// ZooMobileParkManager; every later call gets SilentEntityManager and
			// FriendParkManager for the given park id.
			bool isOwn = _own == null;
			IEntityManager entityManager = isOwn
				? (IEntityManager) new EntityManager(messageBus)
				: new SilentEntityManager(messageBus);

			IPathManager pathManager = new PathManager(entityManager, factory, executionBatchManager);
			PathNetwork pathNetwork = new PathNetwork(messageBus, entityManager);

			IParkManager parkManager = isOwn
				? (IParkManager) new ZooMobileParkManager(factory, messageBus, parkService, entityManager, userManager, pathManager)
				: new FriendParkManager(factory, messageBus, parkService, entityManager, userManager, pathManager, parkId);

			Instance instance = new Instance(entityManager, parkManager, pathManager, pathNetwork, isOwn);
			return instance;
		}

		private void OnSwitchToOwnPark(SwitchToOwnParkMessage m)
		{
			if(_switching)
			{
				return;
			}
			
			_switching = true;
			// _current and _friend are switched before the old friend is disposed and the message
			// published, so listeners already see the own park as current.
			Instance friend = _friend;

			_current = _own;
			_friend = null;

			friend.Dispose();

			_messageBus.Publish(new ParkSwitchedMessage(friend, _own, this, true));

			// focus on entrance
			_messageBus.Publish(new FocusMessage(_entranceCell, this));

			ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(WaitAndShowFriends(m.FriendsWindowDelay));

			// Unlike the friend switch, the flag clears synchronously; the friends window still
			// opens later from the coroutine.
			_switching = false;

			if(m.Callback != null)
				m.Callback();
		}

		IEnumerator WaitAndShowFriends(float delay)
		{
			yield return new WaitForSeconds(delay);

			_messageBus.Publish(new Navigate(this, typeof(Modules.Friends.Scripts.FriendsWindow), NavigateAction.Show, WindowMode.FullyModal));
		}

		private void OnSwitchToFriendPark(SwitchToFriendParkMessage m)
		{
			if(_switching)
			{
				return;
			}
			
			_switching = true;
			Instance friend = CreateInstance(_messageBus, _factory, _executionBatchManager, _parkService, _userManager, m.ParkId);
			// _friend is set at once but _current changes only in the callback, so during loading
			// Friend is non-null while Current still returns the own park.
			_friend = friend;

			friend.ParkManager.Initialize(delegate {
				VisitorFactory visitorFactory = ServiceLocator.Instance.GetService<VisitorFactory>();

				_current = _friend;

				// The path network is built from the loaded entities before any visitors are
				// created on it.
				friend.PathNetwork.Initialize(friend.EntityManager.GetEntities());
			
				// Spawns TotalVisitors visitors with ids picked at random from
				// VisitorManager.gameObjectIds and places each one on a random path cell.
				for(int i = 0; i < friend.ParkManager.TotalVisitors; i++) 
				{
					GameEntity human = visitorFactory.CreateEntity(VisitorManager.gameObjectIds[_random.Next(VisitorManager.gameObjectIds.Length-1)], friend.PathNetwork);
					friend.EntityManager.AddEntity(human);
					visitorFactory.MoveCharacterToRandomPathCell(human);
				}

				_messageBus.Publish(new ParkSwitchedMessage(_own, _friend, this, false));

				if(m.Callback != null)
					m.Callback();

				// focus on entrance
				_messageBus.Publish(new FocusMessage(_entranceCell, this));

				// The flag is cleared only here, so until Initialize calls back, later switch
				// messages are ignored.
				_switching = false;
			});   
		}		

		public Instance Own {
			get {
				return _own;
			}
		}

		public Instance Friend {
			get {
				return _friend;
			}
		}

		public Instance Current {
			get {
				return _current;
			}
		}

		/// <summary>
		/// Yields the own instance first, then the friend instance only while one exists.
		/// </summary>
		public IEnumerable<Instance> Instances {
			get {
				yield return _own;
				if (_friend != null)
					yield return _friend;
			}
		}

		public bool IsOwn {
			get {
				return _current == _own;
			}
		}

		public bool IsInitialized {
			get {
				return _own != null && _own.ParkManager.IsInitialized;
			}
		}

		public void Initialize()
		{
			_own.ParkManager.Initialize();
		}

		public void DeInitialize()
		{
			if(_friend != null)
			{
				Instance friend = _friend;
				
				// order is important, otherwise ParkSwitchedMessage wont reach friend instance
				_friend = null;
				friend.Dispose();

				// ParkSwitchedMessage is published only if the friend park was current; _switching
				// is reset in either case.
				if(_current != _own)
				{
					_current = _own;
					_messageBus.Publish(new ParkSwitchedMessage(friend, _own, this, true));
				}

				_switching = false;
			}

			_own.ParkManager.DeInitialize();
		}
		
		private static readonly System.Random _random = new System.Random();

		/// <summary>
		/// Matches by entity manager reference and returns null for entities belonging to neither
		/// park.
		/// </summary>
		public Instance GetInstanceByGameEntity(GameEntity Owner)
		{
			if(Owner.EntityManager == _own.EntityManager) 
			{
				return _own;
			}
			else if(_friend != null) 
			{
				if(Owner.EntityManager == _friend.EntityManager)
				{
					return _friend;
				}
			}
			return null;
		}
	}
}
