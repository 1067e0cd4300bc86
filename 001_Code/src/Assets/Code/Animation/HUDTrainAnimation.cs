/*
 * Two parameterless methods, each playing one train sound, horn or braking, through the shared
 * SoundManager singleton.
 */
using Assets.Code.Manager;
using UnityEngine;

namespace Assets.Code.Animation
{
    public class HUDTrainAnimation : MonoBehaviour
    {
        public void PlaySoundTrainHorn()
        {
            SoundManager.Instance.PlayTrainHorn();
        }

        public void PlaySoundTrainBraking()
        {
            SoundManager.Instance.PlayTrainBraking();
        }
    }
}
