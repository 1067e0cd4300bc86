/*
 * Runs the credits screen: on start it initializes persistence, reports the screen to analytics
 * when that manager exists, and starts a coroutine that lowers the scrollbar value every frame.
 * Pressing or dragging the pointer pauses the automatic scroll, and releasing without a drag
 * resumes it. Escape loads the main menu scene.
 */
using System.Collections;
using Assets.Code.Manager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Code.View
{
    public class CreditsView : MonoBehaviour, IView,IDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        public string ViewName
        {
            get { return "8_Credits"; }
        }

        public Scrollbar Scrollbar;

        public float SpeedAutoScroll = 0.03f;
        private bool _canScrollAuto = true;
        
        public void Start()
        {
            PersistenceManager.Instance.Init();
            StartCoroutine(AutoScrollCredits());

            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.ScreenDisplay(ViewName);
            }
        }

        private IEnumerator AutoScrollCredits()
        {
            while (true)
            {
                yield return null;

                if (!_canScrollAuto)
                    continue;

                // With the default speed of 0.03 per second, a full pass from 1 to 0 takes about
                // 33 seconds at any frame rate.
                var newScroll = Scrollbar.value - Time.smoothDeltaTime * SpeedAutoScroll;
                // Auto-scroll stops instead of clamping, leaving the value at its last
                // non-negative step.
                if (newScroll >= 0)
                    Scrollbar.value = newScroll;
                else
                    _canScrollAuto = false;
            }
        }

        public void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                ShowMainMenu();
            }
        }

        public void ShowMainMenu()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("2_MainMenu");
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A plain tap resumes auto-scroll, but the end of a drag keeps it paused.
            _canScrollAuto = !eventData.dragging;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _canScrollAuto = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            _canScrollAuto = false;
        }
    }
}
