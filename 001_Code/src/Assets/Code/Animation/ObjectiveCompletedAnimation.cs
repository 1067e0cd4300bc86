/*
 * Parameterless methods that play the objective-completed sound and the stamp sound, each through
 * the shared SoundManager singleton instance.
 */
using Assets.Code.Manager;
using Assets.Code.Model;
using UnityEngine;

namespace Assets.Code.Animation
{
    public class ObjectiveCompletedAnimation : MonoBehaviour
    {

        public void PlaySoundYeah()
        {
            SoundManager.Instance.PlayObjectiveCompleted();
        }

        public void PlaySoundStamp()
        {
            SoundManager.Instance.PlayStamp();
        }
    }
}
