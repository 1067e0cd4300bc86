/*
 * Runs the loading screen between menus and a game. It unloads the current view's scene and any
 * map or game scene still loaded, then additively loads the chosen map and the game scene and
 * makes the map the active scene. Each scene operation is awaited in turn by polling at
 * fixed-update steps. The screen stays up for at least MaximumTime seconds before its Animator
 * hides it, and UnloadLoadingScreen removes the loading scene and starts the game through
 * GameManager.
 */
using System.Collections;
using Assets.Code.Manager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Code.View
{
    public class LoadingView : MonoBehaviour
    {
        public Animator          Animator;
        /// <summary>
        /// Set in OnEnable, so it refers to the most recently enabled loading view.
        /// </summary>
        public static LoadingView    Instance;
        /// <summary>
        /// Minimum number of seconds the screen stays up, counted from the start of LoadGameAsync.
        /// </summary>
        public float            MaximumTime = 3;

        void OnEnable()
        {
            Instance = this;
        }

        void Start()
        {
            Animator.SetBool("Show", true);
            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.ScreenDisplay("9_Loading");
            }
        }

        public void LoadGame()
        {
            StartCoroutine(LoadGameAsync());
        }

        private IEnumerator LoadGameAsync()
        {
            yield return new WaitForFixedUpdate();
            float startTime = Time.time;

            if (PersistenceManager.Instance.CurrentView != null)
            {
                // The current view's ViewName is also its scene name, for example 7_GameOver from
                // GameOverView.
                Scene sceneCurrentView = SceneManager.GetSceneByName(PersistenceManager.Instance.CurrentView.ViewName);
                if (sceneCurrentView.isLoaded)
                {
                    Debug.LogFormat("unload Scene {0}", PersistenceManager.Instance.CurrentView.ViewName);
                    var unloadScene = SceneManager.UnloadSceneAsync(PersistenceManager.Instance.CurrentView.ViewName);
                    while (!unloadScene.isDone)
                    {
                        yield return new WaitForFixedUpdate();
                    }
                    Debug.LogFormat("Scene {0} unloaded", PersistenceManager.Instance.CurrentView.ViewName);
                }
            }
            // Map and game scenes still loaded from an earlier game are unloaded, so the new load
            // does not add a second copy of them.
            Scene sceneMap_USA = SceneManager.GetSceneByName("Map_USA");
            Scene sceneMap_Europe = SceneManager.GetSceneByName("Map_Europe");
            Scene sceneGame = SceneManager.GetSceneByName("6_Game");
            Debug.LogFormat("Map_USA is loaded : {0}", sceneMap_USA.isLoaded);
            Debug.LogFormat("Map_Europe is loaded : {0}", sceneMap_Europe.isLoaded);
            Debug.LogFormat("6_Game is loaded : {0}", sceneGame.isLoaded);

            if (sceneMap_USA.isLoaded)
            {
                Debug.LogFormat("unload Scene {0}", "Map_USA");
                var unloadScene = SceneManager.UnloadSceneAsync(sceneMap_USA);
                while (!unloadScene.isDone)
                {
                    yield return new WaitForFixedUpdate();
                }
                Debug.LogFormat("Scene {0} unloaded", "Map_USA");
            }
            
            if (sceneMap_Europe.isLoaded)
            {
                Debug.LogFormat("unload Scene {0}", "Map_Europe");
                var unloadScene = SceneManager.UnloadSceneAsync(sceneMap_Europe);
                while (!unloadScene.isDone)
                {
                    yield return new WaitForFixedUpdate();
                }
                Debug.LogFormat("Scene {0} unloaded", "Map_Europe");
            }
            if (sceneGame.isLoaded)
            {
                Debug.LogFormat("unload Scene {0}", "6_Game");
                var unloadScene = SceneManager.UnloadSceneAsync(sceneGame);
                while (!unloadScene.isDone)
                {
                    yield return new WaitForFixedUpdate();
                }
                Debug.LogFormat("Scene {0} unloaded", "6_Game");
            }

            // The map scene name is built from the Map parameter, so a Map of Europe loads
            // Map_Europe.
            string sceneMap = "Map_" + PersistenceManager.Instance.Parameters.Map;
            Debug.LogFormat("load scene {0}", sceneMap);
            var asyncLoadingMap = SceneManager.LoadSceneAsync(sceneMap, LoadSceneMode.Additive);
            while (!asyncLoadingMap.isDone)
            {
                yield return new WaitForFixedUpdate();
            }
            Debug.LogFormat("Scene {0} loaded", sceneMap);

            Debug.LogFormat("load scene {0}", "6_Game");
            // The game scene starts loading only after the map has finished loading.
            var asyncLoadingGame = SceneManager.LoadSceneAsync("6_Game", LoadSceneMode.Additive);
            while (!asyncLoadingGame.isDone)
            {
                yield return new WaitForFixedUpdate();
            }
            Debug.LogFormat("Scene {0} loaded", "6_Game");

            // While the map is the active scene, objects created without a scene go into it and
            // its lighting settings apply.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneMap));
            yield return new WaitForFixedUpdate();

            float elapsedTime = Time.time - startTime;
            Debug.Log("Loading time : " + elapsedTime);

            // If loading took 1.2 s with MaximumTime 3, the screen waits a further 1.8 s; if it
            // took 3 s or more, the screen hides at once.
            if (elapsedTime < MaximumTime)
            {
                Debug.Log("Waiting time : " + (MaximumTime - elapsedTime));

                yield return new WaitForSeconds(MaximumTime - elapsedTime);
            }

            Animator.SetBool("Show", false);
        }

        public IEnumerator UnloadLoadingScreen()
        {
            yield return new WaitForFixedUpdate();
            // The unload is not awaited, so LaunchGame runs while the loading scene is still being
            // removed.
            SceneManager.UnloadSceneAsync("9_Loading");
            GameManager.Instance.LaunchGame();
        }
    }
}
