/*
 * Wraps a platform ILocalUser and reads name and id from it; subclasses can override the virtual
 * members.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace VelveZo.Core{
    public class GameUser {
        protected ILocalUser _socialUser;
        public GameUser(ILocalUser u) {
            _socialUser = u;
        }
        public string name { get { return _socialUser.userName; } }
        public virtual string realName { get { return _socialUser.userName; } }
        public string id { get { return _socialUser.id; } }
        public virtual int localId {
            get {
                return -1;
            }
        }
        public virtual bool isPrimary {
            get {
                // This compares references, so it is true only for the exact object returned by
                // Social.Active.localUser.
                return Social.Active.localUser == _socialUser;
            }
        }
        public virtual bool isActive {
            get {
                return true;
            }
        }
    }
}
