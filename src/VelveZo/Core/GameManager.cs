/*
 * Boots the game by loading a first scene additively, and owns at most one GameSession, forwarding
 * that session's user events to virtual handlers that subclasses can override. The first
 * GameManager to start is kept in a static field.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions;

namespace VelveZo.Core {
    public class GameManager : MonoBehaviour {
        private GameSession _currentSession;
        public Object firstScene;
        private static GameManager _main = null;
        // Use this for initialization
        void Start() {
            if( _main == null ){ _main = this; }
            Debug.Log("Game start.");
            Assert.raiseExceptions = true;
            // Loading by name requires the scene to be included in the build settings.
            SceneManager.LoadScene(firstScene.name, LoadSceneMode.Additive);
        }
        public void BeginSession(GameUser user, SaveProfile profile) {
            // A second call while a session exists logs an error and keeps the existing session.
            if (_currentSession != null) {
                Debug.LogError("Cannot start session for user '" + user.name + "'. The current session must end first.");
                return;
            }
            _currentSession = new GameSession(user, profile);
            _currentSession.onChangePrimaryUserRequest += OnChangePrimaryUserRequest;
            _currentSession.onPrimaryUserRemoved += OnPrimaryUserRemoved;
            _currentSession.onUserAdded += OnUserAdded;
            _currentSession.onUserRemoved += OnUserRemoved;
        }
        public virtual void OnChangePrimaryUserRequest(GameUser user) { }
        public virtual void OnPrimaryUserRemoved() { }
        public virtual void OnUserAdded(GameUser user) { }
        public virtual void OnUserRemoved(GameUser user) { }
    }
    public class GameScene {

    }
}
