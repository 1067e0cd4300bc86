/*
 * Shows the version canvas only in development builds and the editor, writing Application.version
 * with a "v" prefix; in other builds the canvas is hidden.
 */
using TMPro;
using UnityEngine;

namespace Assets.Code.Manager
{
    public class VersionManager : MonoBehaviour
    {
        [System.Serializable]
        public class UI
        {
            public TextMeshProUGUI Version;
            public Transform CanvasVersion;
        }

        public UI ui;

        void Start()
        {
            ui.CanvasVersion.gameObject.SetActive(Debug.isDebugBuild);
            if (Debug.isDebugBuild)
            {
                ui.Version.text = string.Format("v{0}", Application.version);
            }
        }
    }
}
