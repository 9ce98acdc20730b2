/*
 * Awake rebuilds the loader's object as one 25-pixel sprite copied from its first child, plus a
 * GenericLoader. Loading a picture activates this object, then runs a shared coroutine that
 * receives this component.
 */
using UnityEngine;

public class RemoteImage : MonoBehaviour {

	public UIWidget loader;
	public GameObject mLoaderGameObject;
		
	void Awake() {
		HackFixLoaderGameObject();
	}
		
	public void EnableLoader() {
		gameObject.SetActive(true);
	}
		
	public void DisableLoader() {
		gameObject.SetActive(false);
	}
		
	void HackFixLoaderGameObject() {
		mLoaderGameObject = loader.gameObject;
		Destroy(mLoaderGameObject.GetComponent<UIWidget>());
		Destroy(mLoaderGameObject.GetComponent<Animation>());
		// The first child's sprite is read here, before DestroyChildren below removes it.
		var loaderSprite1 = mLoaderGameObject.transform.GetChild(0).GetComponent<UISprite>();
		var loaderSprite2 = mLoaderGameObject.AddComponent<UISprite>();
		loaderSprite2.atlas = loaderSprite1.atlas;
		loaderSprite2.spriteName = loaderSprite1.spriteName;
		loaderSprite2.width = loaderSprite2.height = 25;
		loaderSprite2.depth = 4000;
		mLoaderGameObject.transform.localPosition = Vector3.zero;
		mLoaderGameObject.DestroyChildren();
		mLoaderGameObject.AddComponent<GenericLoader>();
	}
		
	public void LoadPicToUITexure(string url, UITexture texture, int count = 0) {
		EnableLoader();
		// The coroutine runs on this component, so deactivating this object stops it.
		StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(url, texture, count, this));
	}

}
