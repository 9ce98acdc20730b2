/*
 * Queues animator trigger names for one player's three-card display and fires at most one per
 * frame from Update. Public methods such as DealToBlind or SeenToPack enqueue a trigger, while
 * BlindToPack and SideShowToPack first wait in a coroutine. ProcessMessage dequeues a trigger,
 * sets it on cardsAnimator and reapplies the card data last stored by UpdateCards to the Cards
 * component. The queue is guarded by queueLock and holds at most three entries, so further
 * requests are dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class CardsController : MonoBehaviour
{
    public const string CARD_DEAL_TO_BLIND = "cards_deal_to_blind";
    public const string CARD_BLIND_TO_SEEN = "cards_blind_to_seen";
    public const string CARD_BLIND_TO_PACK = "cards_blind_to_pack";
    public const string CARD_SEEN_TO_PACK = "cards_seen_to_pack";
    public const string CARD_SEEN_TO_SIDESHOW = "cards_seen_to_sideshow";
    public const string CARD_SIDESHOW_TO_PACK = "cards_sideshow_to_pack";
    public const string CARD_DEAL_TO_BLIND_PRE_SEE = "cards_deal_to_blind_pre_see";
    public const string CARD_DEAL_TO_SEEN = "cards_deal_to_seen";
    public const string CARD_JOKER_ANIM = "joker_anim";
    private const string PLAYER_PARAM_INTEGER = "player";
    private const string JOKER_PARAM_FLOAT = "joker_value";
    /// <summary>
    /// Last non-empty card data given to UpdateCards; it is reapplied after every dequeued trigger
    /// and by SetCards.
    /// </summary>
    private JsonData playerCards;
    private string playerCardPrefabName = null;

    public GameObject parent;

    public Animator cardsAnimator;

    private Queue<string> animQueue = new Queue<string>();

    private object queueLock = new object();
    // Map joker cards to floats
    public Dictionary<string, float> JokerAnimMap = new Dictionary<string, float> {{"JXX", 0},{"XJX", 1},{"XXJ", 2},{"JJX", 3},{"JXJ", 4},{"XJJ", 5},{"JJJ", 6}};
    private void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {
        ProcessMessage();
    }

    private void QueueAnimation(string anim)
    {
        lock (queueLock) {
            // While three triggers are pending, new requests are discarded, so a burst of calls
            // keeps only the first three.
            if (animQueue.Count < 3)
            {
                animQueue.Enqueue(anim);
            }
        }
    }

    private void ProcessMessage()
    {
        string anim = string.Empty;
        // Only the dequeue is held under the lock; the animator call runs after the lock is
        // released.
        lock (queueLock) {
            if (animQueue.Count > 0) {
                anim = animQueue.Dequeue();
            } else {
                return;
            }
        }

        this.cardsAnimator.SetTrigger(anim);
        // Until UpdateCards has stored data, playerCards is null and this call returns without
        // touching the UI.
        UpdateCards(playerCards);
    }

    public virtual void DealToSeen()
    {
        QueueAnimation(CARD_DEAL_TO_SEEN);
    }

    public virtual void DealToBlind()
    {
        QueueAnimation(CARD_DEAL_TO_BLIND);
    }

    public virtual void DealToBlindPreSee()
    {
        QueueAnimation(CARD_DEAL_TO_BLIND_PRE_SEE);
    }

    public virtual void BlindToPack(float after = 0)
    {
        Dictionary<string, object> details = new Dictionary<string, object>();

        details.Add("Animation", CARD_BLIND_TO_PACK);
        details.Add("after", after);

        // Started by name so that ShowCards(false) can cancel it with
        // StopCoroutine("QueueAnimationAfter").
        StartCoroutine("QueueAnimationAfter", details);
    }

    /// <summary>
    /// Function is used to kill the cards gameobject
    /// </summary>
    public virtual void RemoveCards()
    {
        QueueAnimation("player_left");
    }

    public virtual void BlindToSeen()
    {
        // For the local player, meaning a parent name ending in "me", the game's joker pattern
        // picks a float, for example "XJX" gives 1. The joker trigger then fires at once, outside
        // the queue. Patterns not in JokerAnimMap skip the joker animation.
        if (GameManager.Instance.GetGame() is GameAk47 && this.parent.name.EndsWith("me"))
        {
            GameAk47 gameInstance = (GameAk47)GameManager.Instance.GetGame();
            if (this.JokerAnimMap.ContainsKey(gameInstance.CardValues))
            {
                SetFloatParamJokerValue(this.JokerAnimMap[gameInstance.CardValues]);
                cardsAnimator.SetTrigger(CARD_JOKER_ANIM);
            }
        }
        // The same joker handling applies to Hukam games.
        if (GameManager.Instance.GetGame() is GameHukam && this.parent.name.EndsWith("me"))
        {
            GameHukam gameInstance = (GameHukam)GameManager.Instance.GetGame();
            if (this.JokerAnimMap.ContainsKey(gameInstance.CardValues))
            {
                SetFloatParamJokerValue(this.JokerAnimMap[gameInstance.CardValues]);
                cardsAnimator.SetTrigger(CARD_JOKER_ANIM);
            }
        }
        // Show seen animation
        QueueAnimation(CARD_BLIND_TO_SEEN);
    }

    public virtual void SeenToPack()
    {
        QueueAnimation(CARD_SEEN_TO_PACK);
    }

    public virtual void SeenToSideShow()
    {
        QueueAnimation(CARD_SEEN_TO_SIDESHOW);
    }

    public virtual void SideShowToPack(float after)
    {
        Dictionary<string, object> details = new Dictionary<string, object>();

        details.Add("Animation", CARD_SIDESHOW_TO_PACK);
        details.Add("after", after);

        StartCoroutine("QueueAnimationAfter", details);
    }

    IEnumerator QueueAnimationAfter(Dictionary<string, object> details)
    {
        // Both values are boxed in the dictionary, so Convert turns them back into a float delay
        // and a trigger name.
        yield return new WaitForSeconds(Convert.ToSingle(details["after"]));
        QueueAnimation(Convert.ToString(details["Animation"]));
    }

    public virtual void Reset()
    {
        Cards c = this.cardsAnimator.GetComponent<Cards>();

        // This uses Unity's object truth test, which fails when the animator's object has no Cards
        // component.
        if (c)
        {
            c.card1.Reset();
            c.card2.Reset();
            c.card3.Reset();
        }
    }

    public void UpdateCards(JsonData cardsData, bool updateUi = true)
    {
        // Null or empty data keeps the previously stored cards.
        if (cardsData == null || cardsData.Count == 0)
        {
            return;
        }

        this.playerCards = cardsData;

        if (updateUi)
        {
            Cards c = this.cardsAnimator.GetComponent<Cards>();

            if (c)
            {
                c.UpdateCards(cardsData);
            }
        }
    }

    /// <summary>
    /// Function will update the cards of the player with given cards string. String will be "card1_card2_card3" OR "BBB" if blind
    /// </summary>
    /// <param name="card"></param>
    public void SetCards(string card)
    {
        // Unlike the deal methods, the trigger here is set directly and does not wait in the
        // queue.
        UpdateCards(this.playerCards);
        this.cardsAnimator.SetTrigger(card);
    }

    /// <summary>
    /// Function to turn cards ON or OFF
    /// </summary>
    /// <param name="show">If Pass true , then will show cards</param>
    public void ShowCards(bool show)
    {

        if (!show)
        {
            // Hiding cancels any delayed pack animations and drops pending triggers. Passing true
            // does nothing here.
            StopCoroutine("QueueAnimationAfter");
            animQueue.Clear();
        }
    }

    public void SetIntegerParamPlayer(string playerName)
    {
        int playerID = 0;

        // For example, "player_other3" gives 3. Names without that text leave the animator
        // parameter unchanged. int.Parse throws if the rest of the name is not an integer.
        if (playerName.Contains("player_other"))
        {
            playerID = int.Parse(playerName.Replace("player_other", string.Empty));

            cardsAnimator.SetInteger(PLAYER_PARAM_INTEGER, playerID);
        }
    }
    public void SetFloatParamJokerValue(float value)
    {
        cardsAnimator.SetFloat(JOKER_PARAM_FLOAT, value);
    }
}
