/*
 * Base for dealer animation controllers: subclasses implement init, play, query, stop and reload.
 * The two helpers rebuild animation objects from prefabs under Resources "prefabs/dealer/", inside
 * a dress subfolder when dealerDress is set. One helper replaces a single object named after the
 * action; the other replaces a whole list with a numbered series. New objects are parented,
 * positioned, given their prefab's name and left inactive for the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class DealerAnimationController : MonoBehaviour
{
    private string dealerDress;

    public abstract void InitDealerAnimation(string animName);

    public abstract void DoAnimation(object data = null);

    public abstract bool IsAnimationPlaying();

    public abstract void StopAnimation();

    public abstract void ReloadAnimation();

    /// <summary>
    /// Looks for the old object by name across the scene first, then under parent.
    /// </summary>
    protected virtual void RecreateAnimation(string action, ref GameObject animObj, GameObject parent)
    {
        GameObject gameObject = GameObject.Find(action);
        if (!gameObject && parent.transform.Find(action))
        {
            gameObject = parent.transform.Find(action).gameObject;
        }
        if (gameObject)
        {
            // Deactivating first hides the old object right away, since Destroy takes effect only
            // at the end of the frame.
            gameObject.gameObject.SetActive(false);
            UnityEngine.Object.Destroy(gameObject);
        }
        string str = "prefabs/dealer/";
        if (!string.IsNullOrEmpty(this.dealerDress))
        {
            str = str + this.dealerDress + "/";
        }
        str += action;
        GameObject original = Resources.Load(str) as GameObject;
        animObj = UnityEngine.Object.Instantiate<GameObject>(original);
        animObj.transform.parent = parent.transform;
        animObj.transform.localPosition = new Vector3(-0.34f, 0.1436255f, 0f);
        animObj.name = original.name;
        animObj.SetActive(false);
    }

    protected virtual void RecreateAnimationSequence(string action, ref List<GameObject> animationSequence, int count, GameObject parent)
    {
        // Every existing object is destroyed and the list emptied, so the list afterwards holds
        // only the newly loaded objects.
        foreach (GameObject current in animationSequence)
        {
            UnityEngine.Object.Destroy(current);
        }
        animationSequence.Clear();
        for (int i = 0; i < count; i++)
        {
            string str = "prefabs/dealer/";
            if (!string.IsNullOrEmpty(this.dealerDress))
            {
                str = str + this.dealerDress + "/";
            }
            // Appends "_0" and a one-based index: action "tip" with count 3 loads tip_01, tip_02
            // and tip_03, while index 10 would give "_010".
            str = str + action + "_0" + (i + 1).ToString();
            GameObject original = Resources.Load(str) as GameObject;
            GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(original);
            gameObject.transform.parent = parent.transform;
            gameObject.transform.localPosition = new Vector3(-0.5623863f, 0.1436255f, 0f);
            gameObject.name = original.name;
            gameObject.SetActive(false);
            animationSequence.Add(gameObject);
        }
    }
}
