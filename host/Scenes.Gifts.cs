// Gifts at the table, standing in for their prefab files: the gift menu (tiles, recipients, total), the gift prefabs
// each seat and the dealer show (with their effect controllers and the events their animation clips send), and the
// dealer's dance. Gifts without a prefab here load as blank placeholders (missing art).
using System;
using UnityEngine;

public static partial class Scenes
{
	static readonly string[] GiftSeats = { "player_me", "player_other1", "player_other2", "player_other3", "player_other4", "dealer" };

	/// <summary>Registered from Register.</summary>
	static void RegisterGifts()
	{
		Fills["giftMenuDialog"] = GiftMenu;
		foreach (string seat in GiftSeats) {
			bool dealer = seat == "dealer";
			GiftPrefab(seat, "Rose", null);
			GiftPrefab(seat, "Cigar", dealer ? typeof(SmokeController) : null);
			GiftPrefab(seat, "Whiskey", dealer ? typeof(WhiskeyController) : null);
			GiftPrefab(seat, "Slap", typeof(SlapController), 0.4f, dealer ? "CallDealerSlap" : "DoSlapEffect", 1.2f, "DestroyThis");
			GiftPrefab(seat, "Chappal", typeof(ChappalController), 0.4f, dealer ? "CallDealerChappal" : "DoChappalEffect", 1.2f, "DestroyThis");
			GiftPrefab(seat, "Grenade", typeof(GrenadeController), 0.5f, "DoBlastEffect");
		}
		EngineHost.RegisterPrefab("prefabs/dealer/dealer_dance", delegate {
			GameObject go = new GameObject("dealer_dance");
			RuntimeAnimatorController c = new RuntimeAnimatorController();
			c.entryState = "idle";
			c.AddTransition("idle", "dancing", false);
			c.AddTransition("dancing", "dance_end", true);
			c.lengths["dancing"] = 4f;
			c.onEnter["dancing"] = "EnableSpotlights";
			c.onEnter["dance_end"] = "EndDance";
			go.AddComponent<Animator>().runtimeAnimatorController = c;
			DealerDanceElementsController d = go.AddComponent<DealerDanceElementsController>();
			d.spotlight = Child(go.transform, "spotlight").AddComponent<UIPanel>();
			d.smokeEffect = Child(go.transform, "smoke").AddComponent<UIPanel>();
			d.smokeEffectEnd = Child(go.transform, "smoke_end").AddComponent<UIPanel>();
			return go;
		});
	}

	/// <summary>GiftManager.giftMenuDialog: the gift tiles, then the recipients with the total and the buy button.</summary>
	static void GiftMenu(GameObject go)
	{
		GiftingMenuDialogBehavior m = go.GetComponent<GiftingMenuDialogBehavior>();
		m.closeBtn = Button(go.transform, "close");
		m.GiftSelectDialog = Child(go.transform, "gift_select").AddComponent<UIWidget>();
		GiftingSelectDialogBehavior tiles = m.GiftSelectDialog.gameObject.AddComponent<GiftingSelectDialogBehavior>();
		tiles.giftItemsArray = new GameObject[8];
		for (int i = 0; i < tiles.giftItemsArray.Length; i++) {
			GameObject tile = Button(tiles.transform, "item_" + (i + 1)).gameObject;
			GiftingItemBehavior item = tile.AddComponent<GiftingItemBehavior>();
			item.giftName = TableLabel(tile.transform, "name", "");
			item.picture = Child(tile.transform, "picture").AddComponent<UISprite>();
			item.pic = Child(tile.transform, "pic").AddComponent<UITexture>();
			item.pic.gameObject.SetActive(false);
			item.giftPriceLabel = TableLabel(tile.transform, "price", "");
			GiftIconController badge = Child(tile.transform, "badge").AddComponent<GiftIconController>();
			badge.bannerBg = Child(badge.transform, "banner");
			badge.bannerBg.AddComponent<UISprite>();
			badge.bannerBg.SetActive(false);
			badge.giftStatus = TableLabel(badge.transform, "status", "");
			badge.giftStatus.gameObject.SetActive(false);
			badge.freeLabel = TableLabel(badge.transform, "free", "");
			tiles.giftItemsArray[i] = tile;
		}
		m.PlayerSelectDialog = Child(go.transform, "player_select").AddComponent<UIWidget>();
		GiftingSelectFriendsDialogBehavior to = m.PlayerSelectDialog.gameObject.AddComponent<GiftingSelectFriendsDialogBehavior>();
		for (int i = 1; i <= 5; i++) {
			to.selectFriends.Add(Recipient(to.transform, "to_" + i));
			to.selectFriends[i - 1].gameObject.SetActive(false);
		}
		to.dealerObject = Recipient(to.transform, "to_dealer");
		TableLabel(to.dealerObject.transform, "dealer_name", "Dealer");
		to.giftIcon = Child(to.transform, "gift_icon").AddComponent<UISprite>();
		to.priceLabel = TableLabel(to.transform, "total", "0");
		to.buyBtn = Button(to.transform, "buy_btn");
		to.buyBtnOverlay = Child(to.buyBtn.transform, "overlay");
		to.backBtn = Button(to.transform, "back");
		to.selectAll = Button(to.transform, "select_all");
		m.PlayerSelectDialog.gameObject.SetActive(false);
	}

	/// <summary>A recipient: a player's name and picture, or the dealer; the tint marks it chosen.</summary>
	static GiftFriendDetail Recipient(Transform parent, string name)
	{
		GiftFriendDetail d = Button(parent, name).gameObject.AddComponent<GiftFriendDetail>();
		d.friendName = TableLabel(d.transform, "name", "");
		d.playerPic = Child(d.transform, "pic").AddComponent<UITexture>();
		d.activeTint = Child(d.transform, "chosen").AddComponent<UISprite>();
		d.activeTint.gameObject.SetActive(false);
		return d;
	}

	/// <summary>prefabs/gifting/SEAT/NAME: the gift as it flies to and sits on that seat, carrying its controller, and
	/// the events its clip sends (the gift's sound first, then each name at its time).</summary>
	static void GiftPrefab(string seat, string name, Type controller, params object[] events)
	{
		EngineHost.RegisterPrefab("prefabs/gifting/" + seat + "/" + name, delegate {
			GameObject go = new GameObject(name);
			go.AddComponent<Animation>();
			go.AddComponent(controller ?? typeof(GiftController));
			go.AddComponent<GiftTimer>();
			GiftClipEvents clip = go.AddComponent<GiftClipEvents>();
			clip.times = new float[events.Length / 2 + 1];
			clip.events = new string[clip.times.Length];
			clip.events[0] = "DoSoundEffect";
			for (int i = 1; i < clip.times.Length; i++) {
				clip.times[i] = (float)events[2 * i - 2];
				clip.events[i] = (string)events[2 * i - 1];
			}
			if (controller == typeof(SmokeController)) {
				SmokeController s = go.GetComponent<SmokeController>();
				s.ashtrayWithoutSmoke = Child(go.transform, "ashtray").AddComponent<UISprite>();
				s.ashtrayWithSmoke = Child(go.transform, "ashtray_cigar").AddComponent<UISprite>();
				s.ashtrayWithSmoke.gameObject.SetActive(false);
			} else if (controller == typeof(WhiskeyController)) {
				go.GetComponent<WhiskeyController>().whiskeyGlass = Child(go.transform, "glass").AddComponent<UISprite>();
				go.GetComponent<WhiskeyController>().whiskeyGlass.gameObject.SetActive(false);
			} else if (controller == typeof(GrenadeController)) {
				GrenadeController g = go.GetComponent<GrenadeController>();
				g.grenadeImage = Child(go.transform, "grenade");
				g.blastEffect = Prefab("grenade_blast", null);
				g.blastAfterEffect = Prefab("grenade_after_effect", null);
			}
			return go;
		});
	}
}

/// <summary>Stands in for a gift prefab's animation clip: while the object's Animation is enabled (a flying trail has
/// it switched off), sends each event at its time after the start, as the clip's animation events would.</summary>
public class GiftClipEvents : MonoBehaviour
{
	public string[] events;
	public float[] times;
	float start;
	int next;

	void Start()
	{
		start = Time.time;
	}

	void Update()
	{
		Animation a = GetComponent<Animation>();
		while (a != null && a.enabled && next < events.Length && Time.time - start >= times[next]) {
			Debug.Log("gift clip " + name + ": " + events[next]);
			SendMessage(events[next++], SendMessageOptions.DontRequireReceiver);
		}
	}
}
