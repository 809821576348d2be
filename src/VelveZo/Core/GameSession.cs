/*
 * Holds the primary user, an optional save profile and the list of current users, and exposes
 * events that subclasses raise through the protected Notify methods. In this base class, End
 * reports success at once by calling the callback with true.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Core {
    public class GameSession {
        protected GameUser _primaryUser;
        protected SaveProfile _saveProfile;

        protected List<GameUser> _allCurrentUsers = new List<GameUser>();

        // Called when a new user is added to the session.
        public event System.Action<GameUser> onUserAdded;
        public event System.Action<GameUser> onUserRemoved;
        public event System.Action onPrimaryUserRemoved;

        public event System.Action<GameUser> onChangePrimaryUserRequest;

        public GameSession(GameUser u, SaveProfile p = null) {
            _primaryUser = u;
            _saveProfile = p;
        }
        public GameSession() {}
        public GameUser primaryUser { get { return _primaryUser; } }

        public void PauseSession() {

        }
        public virtual void End(System.Action<bool> callback) {
            callback(true);
        }

        protected void NotifyUserAdded(GameUser u) { onUserAdded(u); }
        protected void NotifyUserRemoved(GameUser u) { onUserRemoved(u); }
        protected void NotifyPrimaryUserRemoved() { onPrimaryUserRemoved(); }
        /// <summary>
        /// This raises onChangePrimaryUserRequest, which GameManager.BeginSession wires to its
        /// OnChangePrimaryUserRequest handler.
        /// </summary>
        protected void NotifyNewSessionRequest(GameUser u) { onChangePrimaryUserRequest(u); }


    }
}
