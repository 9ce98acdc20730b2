/*
 * Slides a message toast into view and, if closeAfter is positive, slides it back out after that
 * delay and destroys it. toasterVisible keeps CloseToaster from acting before a show or twice.
 */
#region Using Directives

using System.Collections;
using UnityEngine;

#endregion

public class Toaster : MonoBehaviour
{
    #region Public Fields

    public float startX;

    public float startY;

    public float endX;

    public float endY;

    public UILabel content;

    public UIButton acceptBtn;

    #endregion

    #region Methods

    private bool toasterVisible = false;

    private void Awake()
    {
        this.content.text = string.Empty;
    }

    public void ShowToaster(string text, float duration = 2f, float closeAfter = 2f)
    {
        // The start is reset to (0, 2, 0) before the tween, so each show slides from the same
        // point.
        this.gameObject.transform.position = new Vector3(0, 2, 0);
        TweenPosition.Begin(this.gameObject, duration, new Vector3(this.endX, this.endY, 0));
        this.content.text = text;
        this.toasterVisible = true;
        if (closeAfter > 0f)
        {
            StartCoroutine(this.CloseToasterAfter(duration, closeAfter));
        }
    }

    /// <summary>
    /// The wait begins when the toast is shown, alongside the slide-in. With the defaults of 2 and
    /// 2, the close starts just as the slide-in ends.
    /// </summary>
    private IEnumerator CloseToasterAfter(float duration, float closeAfter)
    {
        this.toasterVisible = true;
        yield return new WaitForSeconds(closeAfter);
        this.CloseToaster();
    }

    public void CloseToaster()
    {
        if (!toasterVisible)
        {
            return;
        }
        // The toast is destroyed by name through a one-shot callback after the 0.5 s slide back to
        // start.
        EventDelegate tweenfinished = new EventDelegate(this, "DestroyToaster");
        tweenfinished.oneShot = true;
        TweenPosition.Begin(this.gameObject, 0.5F, new Vector3(this.startX, this.startY, 0)).onFinished.Add(tweenfinished);
        this.toasterVisible = false;
    }

    public void DestroyToaster()
    {
        Destroy(this.gameObject);
    }

    #endregion
}
