using UnityEngine;

public class ButtonLoadingController : MonoBehaviour {
    
    public  UISprite overlay;
	public  UIWidget loader;

	public  GameObject mLoaderGameObject;

    // Use this for initialization
    void Start ()
    {
        HackFixLoaderGameObject();
    }
	
	private void HackFixLoaderGameObject()
	{
		// Destroy the UI widget, because we don't want it inheriting his parent's (our) alpha information from the nguiAlpha script
		mLoaderGameObject = loader.gameObject;
		Destroy(mLoaderGameObject.GetComponent<UIWidget>());
		Destroy(mLoaderGameObject.GetComponent<Animation>());

		// Get a reference to the child UISprite object, so we can read its properties
		var childSprite = mLoaderGameObject.transform.GetChild(0).GetComponent<UISprite>();

		// Add a new UISprite component to the existing game object and set it's properties so it looks the same as the child
		var newLoader 		= mLoaderGameObject.AddComponent<UISprite>();
		newLoader.atlas 	= childSprite.atlas;
		newLoader.spriteName= childSprite.spriteName;
		// At half scale this 40 by 40 sprite ends up 20 by 20 inside the button.
		newLoader.width 	= newLoader.height = 40;
		// A high depth keeps the spinner drawn over the overlay and button widgets.
		newLoader.depth 	= 4000;

		// Position and scale the updated game object so it is centered on the parent button
		mLoaderGameObject.transform.localPosition = new Vector3(0, 8);
		mLoaderGameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

		// Runs only after the child's atlas and sprite name are copied, since those children are
		// removed here.
		mLoaderGameObject.DestroyChildren();

		// Add our GenericLoader script, so we can make it play a cute little 360 spinning animation;
		mLoaderGameObject.AddComponent<GenericLoader>();
	}


    public void EnableOverlayOnly()
    {
        overlay.gameObject.SetActive(true);
    }

    public void DisableOverlayAndLoader()
    {
        overlay.gameObject.SetActive(false);
		// The loader is only set up in Start, so it may be null before then. In that case only the
		// overlay changes.
		if(mLoaderGameObject != null) {
        	mLoaderGameObject.SetActive(false);
		}
    }

    public void EnableOverlayAndLoader()
    {
        overlay.gameObject.SetActive(true);
		if(mLoaderGameObject != null) {
			mLoaderGameObject.SetActive(true);
		}
    }
	
}
