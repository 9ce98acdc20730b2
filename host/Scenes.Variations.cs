// The variation tables: one "game_<type>" scene per variation, holding the table (Table()) with that variation's
// class, cards and extras (hukam joker, flexi change button); the no-limit / jump boot dialog prefab.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static readonly Dictionary<string, Type> VariationTables = new Dictionary<string, Type> {
		{ "ak47", typeof(GameAk47) }, { "555", typeof(Game555) }, { "allblind", typeof(GameAllBlind) },
		{ "flexi", typeof(GameFlexi) }, { "fourcard", typeof(GameFourCard) }, { "highlow", typeof(GameHighLow) },
		{ "hukam", typeof(GameHukam) }, { "allopen", typeof(Game) }, { "mufli", typeof(Game) }, { "onecard", typeof(Game) },
		{ "nolimits", typeof(Game) }
	};

	static void RegisterVariations()
	{
		foreach (KeyValuePair<string, Type> v in VariationTables) {
			string type = v.Key;
			Type cls = v.Value;
			EngineHost.RegisterScene("game_" + type, delegate {
				Common();
				VariationTable(type, Table(cls, null));
			});
		}
		Fills["noLimitBootDialog"] = go => {
			go.tag = "Popup";
			go.AddComponent<UIWidget>().alpha = 0f;
			NoLimitBootSelectionController d = go.GetComponent<NoLimitBootSelectionController>();
			d.overlay = Child(go.transform, "overlay");
			d.overlay.AddComponent<BoxCollider>();
			d.title = TableLabel(go.transform, "title", "");
			d.elements = new NoLimitBootSelectionController.ChoiceElement[4];
			for (int i = 0; i < 4; i++) {
				NoLimitBootSelectionController.ChoiceElement e = new NoLimitBootSelectionController.ChoiceElement();
				e.choiceButton = Button(go.transform, "choice_" + (i + 1));
				e.amount = TableLabel(e.choiceButton.transform, "amount", "");
				e.lockImage = Child(e.choiceButton.transform, "lock").AddComponent<UISprite>();
				d.elements[i] = e;
			}
		};
	}

	/// <summary>What a variation's table holds beyond the instant table: its cards classes and extras.</summary>
	static void VariationTable(string type, Game game)
	{
		Player[] seats = { game.playerMe, game.playerOther1, game.playerOther2, game.playerOther3, game.playerOther4, game.playerDummy };
		foreach (Player p in seats) {
			bool me = p == game.playerMe;
			Type cards = type == "ak47" ? (me ? typeof(CardsMeAK47) : typeof(CardsOtherAK47))
				: type == "hukam" ? (me ? typeof(CardsMeHukam) : typeof(CardsOtherHukam))
				: type == "flexi" && me ? typeof(CardsMeFlexi) : null;
			Cards c = p.cards.GetComponent<Cards>();
			if (cards != null) {
				Cards n = (Cards)p.cards.gameObject.AddComponent(cards);
				n.card1 = c.card1;
				n.card2 = c.card2;
				n.card3 = c.card3;
				n.card4 = c.card4;
				UnityEngine.Object.DestroyImmediate(c);
				c = n;
			}
			if (type == "fourcard") {
				c.card4 = Child(c.transform, "card4").AddComponent<Card>();
			} else if (type == "onecard") {
				c.card2 = c.card3 = Missing<Card>();
			}
		}
		if (type == "hukam") {
			GameHukam h = (GameHukam)game;
			Transform s = game.dealer.transform.parent;
			h.hukamIn = HukamCard(s, "hukam_in");
			h.hukamTable = HukamCard(s, "hukam_table");
			h.hukamOut = HukamCard(s, "hukam_out");
		} else if (type == "flexi") {
			GameFlexi f = (GameFlexi)game;
			game.gameObject.tag = "UserListener";
			f.changeBtn = Button(game.gameMenu.transform.parent, "change_btn");
			f.changeBtn.gameObject.SetActive(false);
			f.flexiGlowPrefab = Prefab("flexi_glow", typeof(UIWidget)).GetComponent<UIWidget>();
			// The own cards' clips: the seen clip raises the change button; the deal-to-seen clip (a change) turns the
			// new cards face up one by one (the clip's curves on CardsMeFlexi.changeCard1..3).
			GameObject cards = game.playerMe.cards.gameObject;
			cards.AddComponent<ChangeButtonAnimationController>();
			cards.AddComponent<FlexiCardsClip>();
			RuntimeAnimatorController clips = new RuntimeAnimatorController();
			clips.AddTransition("*", CardsController.CARD_BLIND_TO_SEEN, false, CardsController.CARD_BLIND_TO_SEEN);
			clips.AddTransition("*", CardsController.CARD_DEAL_TO_SEEN, false, CardsController.CARD_DEAL_TO_SEEN);
			clips.onEnter[CardsController.CARD_BLIND_TO_SEEN] = "ChangeCardActivateBroadcast";
			clips.onEnter[CardsController.CARD_DEAL_TO_SEEN] = "CardsChanged";
			game.playerMe.cards.cardsAnimator.runtimeAnimatorController = clips;
		}
	}

	/// <summary>A hukam joker card (in, on the table, out): its animation, back and value sprites.</summary>
	static GameObject HukamCard(Transform parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<Animation>();
		Child(go.transform, "back").AddComponent<UISprite>();
		Child(go.transform, "value").AddComponent<UISprite>();
		go.SetActive(false);
		return go;
	}
}

/// <summary>Stands in for the flexi deal-to-seen clip's curves and event: the new cards turn over, the change button
/// comes back.</summary>
public class FlexiCardsClip : MonoBehaviour
{
	void CardsChanged()
	{
		CardsMeFlexi c = GetComponent<CardsMeFlexi>();
		c.changeCard1 = c.changeCard2 = c.changeCard3 = true;
		SendMessage("ChangeCardActivateBroadcast");
	}
}
