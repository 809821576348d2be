// Stand-in for the Unity engine (UnityEngine.SocialPlatforms): Social, the platform's sign-in and achievements service.
// There is no service here: the local user never authenticates, and every request calls back with false.
using System;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online = 0, OnlineAndAway = 1, OnlineAndBusy = 2, Offline = 3, Playing = 4 }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void Authenticate(ILocalUser user, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }

    /// <summary>The signed-out local user of a platform without a service.</summary>
    internal sealed class OfflineUser : ILocalUser
    {
        public string userName => "";
        public string id => "";
        public bool isFriend => false;
        public UserState state => UserState.Offline;
        public bool authenticated => false;
        public bool underage => false;
        public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
    }

    /// <summary>A platform without a service: sign-in and reports fail.</summary>
    internal sealed class OfflinePlatform : ISocialPlatform
    {
        readonly OfflineUser m_User = new OfflineUser();
        public ILocalUser localUser => m_User;
        public void Authenticate(ILocalUser user, Action<bool> callback) { if (user != null) user.Authenticate(callback); else callback?.Invoke(false); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social: no service to report achievement '" + achievementID + "' (" + progress + ") to.");
            callback?.Invoke(false);
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform s_Active;
        public static ISocialPlatform Active
        {
            get => s_Active ??= new OfflinePlatform();
            set => s_Active = value;
        }
        public static ILocalUser localUser => Active.localUser;

        internal static void Reset() => s_Active = null;
    }
}
