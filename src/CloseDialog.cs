/*
 * Clicking this object destroys the assigned object immediately rather than at frame end.
 */
using System;
using UnityEngine;

public class CloseDialog : MonoBehaviour {

    public GameObject go;

    private void OnClick()
    {
        UnityEngine.Object.DestroyImmediate(this.go);
    }
}
