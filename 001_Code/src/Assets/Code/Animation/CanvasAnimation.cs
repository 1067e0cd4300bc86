/*
 * Forwards parameterless start and stop calls to the ParticleSystemDestroyer held in the nested UI
 * group, passing an empty string each time.
 */
using UnityEngine;
using UnityStandardAssets.Utility;

namespace Assets.Code.Animation
{
    public class CanvasAnimation : MonoBehaviour
    {
        public UI ui;

        public void StartParticlesTrainAI()
        {
            ui.ParticleSystemDestroyer.StartParticleSystem(string.Empty);
        }

        public void StopParticlesTrainAI()
        {
            ui.ParticleSystemDestroyer.StopParticleSystem(string.Empty);
        }

        /// <summary>
        /// Serializable so the Inspector can assign the reference.
        /// </summary>
        [System.Serializable]
        public class UI
        {
            public ParticleSystemDestroyer ParticleSystemDestroyer;
        }
    }
}
