using Assets.Code.Manager;
using Assets.Code.Model;
using Assets.Code.View;
using UnityEngine;

namespace Assets.Code.Animation
{
    public class PickCardAnimation : MonoBehaviour
    {
        /// <summary>
        /// Must be set before ShoveCard or EndAnimArrangeInDeck fire, since both pass it to
        /// GameView.
        /// </summary>
        public TrainCard TrainCard;

        public void PlaySoundPickCard()
        {
            SoundManager.Instance.PlayPickCard();
        }
        public void PlaySoundShoveCard()
        {
            SoundManager.Instance.PlayShoveCard();
        }

        /// <summary>
        /// Afther animation is complete it calls this method for shoving the card into the deck
        /// </summary>
        public void ShoveCard()
        {
            // Plays the shove sound itself, so an event also calling PlaySoundShoveCard plays it
            // twice.
            SoundManager.Instance.PlayShoveCard();
            SoundManager.Instance.PlayPlusOne();

            GameView.Instance.ShoveTrainCard(TrainCard);
        }

        public void EndAnimArrangeInDeck()
        {
            GameView.Instance.EndAnimArrangeInDeck(TrainCard);
        }
    }
}
