/*
 * Drives one card-color deck of the current player's hand. It shows how many train cards of its
 * Color the player holds, slides between parent slots through Animator triggers, and moves its
 * sprites and count text between a back and a front sorting layer. Refresh reads the count from
 * GameManager and raises the card sprite in proportion to it. TranslateToRight or TranslateToLeft
 * stores the target parent and plays the slide, and EndAnimTranslate must follow to reparent the
 * deck there. Pointer events are forwarded to InputManager, tagged with the deck's Color.
 */
using Assets.Code.Manager;
using Assets.Code.Model;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class WagonDeck : MonoBehaviour
    {
        [System.Serializable]
        public class UI
        {
            public Transform        AnchorCard;
            public SpriteRenderer   Wagon;
            public SpriteRenderer   Card;
            public SpriteRenderer   Token;
            public TextMeshPro      CountTrainCards;
            public Animator         Animator;
            public Transform        Sprites;
            public BoxCollider      SelectorTrigger;

        }

        public UI           ui;

        /// <summary>
        /// Local Y of the card sprite when the count equals MaxQuantity; MinDeltaY is its Y at zero
        /// cards.
        /// </summary>
        public float        MaxDeltaY;

    
        public bool         IsVisible;

        public CardColor    Color = CardColor.Black;
        public float        MaxQuantity = 11;
        public float        MinDeltaY = -0.37f;

        /// <summary>
        /// Slot position that changes by one on each translate: right adds one and left subtracts
        /// one.
        /// </summary>
        public int          Index;

        /// <summary>
        /// Destination parent saved by the last translate call and applied in EndAnimTranslate.
        /// </summary>
        Transform           _parent;

        public string BackSortingLayer;
        public string FrontSortingLayer;
        /// <summary>
        /// The layer IDs are static, so the deck that starts first resolves them from its names and
        /// every other deck shares them.
        /// </summary>
        private static int _backSortingLayerId = 0;
        private static int _frontSortingLayerId;

        void Start()
        {
            if (_backSortingLayerId == 0)
            {
                _backSortingLayerId = SortingLayer.NameToID(BackSortingLayer);
            }

            if (_frontSortingLayerId == 0)
            {
                _frontSortingLayerId = SortingLayer.NameToID(FrontSortingLayer);
            }
        }

        public void Refresh()
        {
            //Màj quantité carte
            int quantityTrainCard = GameManager.Instance.CurrentPlayer.GetQuantityTrainCard(Color);
            SetQuantity(quantityTrainCard);

        }

        void SetQuantity(int quantity)
        {
            ui.CountTrainCards.text = quantity.ToString();


            // This is float division because MaxQuantity is a float. With MaxQuantity 11 and
            // MinDeltaY -0.37, a MaxDeltaY of 0.73 puts 0 cards at -0.37, 5 cards at 0.13 and 11
            // cards at 0.73. Nothing clamps the offset, so 12 cards go above MaxDeltaY.
            ui.Card.transform.localPosition = new Vector3(0, MinDeltaY + (quantity / MaxQuantity * (MaxDeltaY - MinDeltaY)), 0);
        }

        public void SetInvisible()
        {
            gameObject.SetActive(false);
            IsVisible = false;
            ui.Animator.enabled = false;
        }
        public void SetVisible()
        {
            gameObject.SetActive(true);
            SetFront();
            IsVisible = true;
            // The Animator is switched off so the deck shows its rest pose without playing.
            // SetFront above puts it on the front layer.
            ui.Animator.enabled = false;
            ui.Sprites.gameObject.SetActive(true);
        }

        public void TranslateToRight(Transform parent)
        {
            Index++;
            
            _parent = parent;
            
            ui.Animator.enabled = true;
            // Playing Normal first resets the state, so the trigger fires from a known state even
            // during another animation.
            ui.Animator.Play("Normal");
            ui.Animator.SetTrigger("Right");
        }
        public void TranslateToLeft(Transform parent)
        {
            
            Index--;

            _parent = parent;

            ui.Animator.enabled = true;
            ui.Animator.Play("Normal");
            ui.Animator.SetTrigger("Left");
        }

        public void EndAnimTranslate()
        {
            // Decks hidden during the slide keep their current parent. Only visible ones are
            // reparented and snapped to the new parent's origin, with the Animator off so it no
            // longer drives the transform.
            if (IsVisible)
            {
                ui.Animator.enabled = false;
                gameObject.transform.SetParent(_parent);
                gameObject.transform.localPosition = Vector3.zero;
            }
        }

        public void Show()
        {
            IsVisible = true;
            ui.Animator.enabled = true;
            ui.Animator.SetTrigger("Show");
        }

        public void Hide()
        {
            IsVisible = false;
            ui.Animator.enabled = true;
            ui.Animator.Play("Normal");
            ui.Animator.SetTrigger("Hide");
        }

        public void SetBack()
        {

            ui.Wagon.sortingLayerID = _backSortingLayerId;
            ui.Card.sortingLayerID = _backSortingLayerId;
            ui.Token.sortingLayerID = _backSortingLayerId;
            ui.CountTrainCards.sortingLayerID = _backSortingLayerId;
        }
        public void SetFront()
        {
            ui.Wagon.sortingLayerID = _frontSortingLayerId;
            ui.Card.sortingLayerID = _frontSortingLayerId;
            ui.Token.sortingLayerID = _frontSortingLayerId;
            ui.CountTrainCards.sortingLayerID = _frontSortingLayerId;
        }

        public void OnPointerDown_WagonDeck(BaseEventData baseEventData)
        {
            // The deck's Color is passed so InputManager knows which train card color was pressed.
            InputManager.Instance.OnPointerDown_WagonDeck(baseEventData, Color);
        }
        public void OnPointerUp_WagonDeck(BaseEventData baseEventData)
        {
            InputManager.Instance.OnPointerUp_WagonDeck(baseEventData, Color);
        }
}
}
