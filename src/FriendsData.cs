/*
 * Holds a friend entry: name, nameEnc, token and picture URL string.
 */
using UnityEngine;

public class FriendsData
{
    public string name;
    public string nameEnc;
    public string token;
    public string picUrl;
}
