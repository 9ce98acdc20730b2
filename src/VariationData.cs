/*
 * Display data for one game variation: name, prefab, heading, four description strings, image and
 * lobby text.
 */
using UnityEngine;
using LitJson;

public class VariationData {
    public string name;
    public string prefab;
    public string heading;
    public string description;
    public string description2;
    public string description3;
    public string description4;
    public string image;
    public string lobbytext;
}
