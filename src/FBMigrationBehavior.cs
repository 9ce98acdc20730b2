/*
 * Holds a Facebook button. Its click destroys the assigned gameobj, runs the optional callback,
 * then asks MigrationManager to check migration for the screen set through Activate.
 */
using UnityEngine;
using System;

public class FBMigrationBehavior : MonoBehaviour 
{
	public UIButton fbBtn;
	public UILabel inviteLbl;
	private System.Action callback;
	private MigrateFrom migratedFrom;
	public GameObject gameobj;

	public System.Action Callback
	{
		set{ callback = value; }
	}

	public MigrateFrom MigratedFrom 
	{
		get{ return migratedFrom;}
		set{migratedFrom = value;}
	}

	/// <summary>
	/// Set the origin before the button is clicked, since HandleClick casts it to int for
	/// checkMigrate.
	/// </summary>
	public void Activate(MigrateFrom mf)
	{
		MigratedFrom = mf;
		this.gameObject.SetActive (true);
	}

	void Start () 
	{
		UIEventListener.Get (fbBtn.gameObject).onClick += HandleClick;
	}
	
	void Update ()
	{
	}

	void HandleClick (GameObject go)
	{
		switch (go.name) {
		case "fb_btn":
			Destroy(gameobj.gameObject);
			if(callback !=null)
			{
				callback();
			}
			MigrationManager.Instance.checkMigrate((int)migratedFrom);
			break;
		}
	}

	public void DeActivate()
	{
		this.gameObject.SetActive(false);
	}
}
