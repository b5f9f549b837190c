using System;

namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// The user ID is a new GUID made on the first run and kept in the DB. There is no advertising
    /// ID here.
    /// </summary>
    public class UserServiceProvider : UserService {

        private const string USER_ID_KEY = "user_id";

        private string _userID;

        /// <summary>
        /// Needs the DB awoken first.
        /// </summary>
        public void Awake() {
            DB db = ServiceLocator.GetDB();
            if (!db.HasKey(USER_ID_KEY)) {
                db.SetString(USER_ID_KEY, Guid.NewGuid().ToString(), true);
            }
            _userID = db.GetString(USER_ID_KEY);
        }

        public void Start() {}

        public void Destroy() {}

        public string GetUserID() {
            return _userID;
        }

        public string GetIDFA() {
            return string.Empty;
        }
    }
}
