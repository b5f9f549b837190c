using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Framework.SceneAttach {
    /// <summary>
    /// Runs coroutines on an object kept across scene loads, so they outlive the scene that
    /// started them.
    /// </summary>
    public static class SceneAttachment {

        private static SceneAttachmentRunner _runner;

        /// <summary>
        /// The runner object is made on first use and made again if it has been destroyed.
        /// </summary>
        public static Coroutine AttachCoroutine(IEnumerator routine) {
            if (_runner == null) {
                GameObject go = new GameObject("Scene Attachment");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<SceneAttachmentRunner>();
            }
            return _runner.StartCoroutine(routine);
        }
    }

    /// <summary>
    /// The MonoBehaviour that SceneAttachment's coroutines run on.
    /// </summary>
    public class SceneAttachmentRunner : MonoBehaviour {
    }
}
