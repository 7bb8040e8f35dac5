using UnityEngine;
using System;
using TorroVel;

namespace Spitfire {
	public class UserMethods : Methods
	{
		private const string PersistencePlayer = "player";


		/// <summary>
		/// Read from persistence on every access, not cached.
		/// </summary>
		public static SessionUser Player
		{
			get { return Persistence.Get<SessionUser>(PersistencePlayer, null); }
		}

		public static bool LoggedIn
		{
			get
			{
				// Both the id and the session are set in SpitfireGameObject.OnLogin.
				return QueueExecutor != null && QueueExecutor.UserId != 0 && QueueExecutor.Session != null;
			}
		}

		public static void Init()
		{
			PlayerLoginFlow();
		}
		
		/**
		 * 1: Try to login. 
		 * 2: If it fails. Try to make a new user with previously stored deviceId.
		 * 3: If that fails: generate a new user without deviceId.
		 * 
		 */
		private static void PlayerLoginFlow()
		{
			// Read player
			SessionUser player = Persistence.Get<SessionUser>(PersistencePlayer, null);
						// First run stores an empty SessionUser so later reads of "player" find an
						// entry.
						if (player == null)
			{
				// No player. Create one.
				player = new SessionUser();
				Persistence.Put(PersistencePlayer, player);
			}
			// A userId of 0 marks a player that never registered or was reset after an
			// unknown-username error.
			if (player.userId == 0)
			{
				// User not logged in. Try to login using deviceId.
				CleanPlayerLogin();
			}
			else
			{
				// We have a player on the computer. Login it.
				Login();
			}
		}
		
		/// <summary>
		/// Tries device login first, and on any error auto-registers the same user. If both fail,
		/// nothing is stored and no login is queued.
		/// </summary>
		static void CleanPlayerLogin()
		{
			SessionUser user = AddPlayerDeviceId(new SessionUser());
			QueueExecutor.QueueRequest(new RequestDeviceLogin() { user = user, advertisingId = GetAdvertisingId()},
			                           new RequestReceiver<SessionUser>((fetchedDeviceUser, error) => {
				if (error == null)
				{
					// Stored before Login, because Login reads Player back from persistence.
					Persistence.Put(PersistencePlayer, fetchedDeviceUser);
					Login();
				}
				else 
				{ 
					QueueExecutor.QueueRequest(new RequestAutoRegister() { applicationSpecific = false, user = user},  
					                                            new RequestReceiver<SessionUser>((autoUser, registerError) => {
						if (registerError == null)
						{
							Persistence.Put(PersistencePlayer, autoUser);
							Login();
						}
					}));
				}
			}));

		}

		/** Try to login with the stored user id. */
		static void Login()
		{
			SessionUser user = AddPlayerDeviceId(Player);
			QueueExecutor.QueueRequest(new RequestLogin() { user = user, advertisingId = GetAdvertisingId()},
			                           new RequestReceiver<SessionUser>((fetchedDeviceUser, error) => {
				// Only the "unknown username" server error resets the player. Other errors are
				// ignored. The reset user has userId 0, so the flow restarts with device login.
				if (error != null
				    && error is ServerError
				    && "unknown username".Equals(((ServerError)error).ServerMessage)) {
					Persistence.Put(PersistencePlayer, new SessionUser());
					PlayerLoginFlow();
					return;
				}
			}));
		}
		
		static String GetAdvertisingId() {
			return SpitfireUtils.GetAdvertisingIdentifier();
		}
		
		/** Add current device id to the userInfo for authentication */
		static SessionUser AddPlayerDeviceId(SessionUser user)
		{
			// This may be an empty string when the Android id lookup failed.
			user.deviceId = SpitfireUtils.GetDeviceId();
			return user;
		}
	}
}
