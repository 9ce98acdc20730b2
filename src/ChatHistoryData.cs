/*
 * Holds one chat entry: sender uid, display name and message text.
 */
using UnityEngine;

public class ChatHistoryData  {

  public string uid;
  public string name;
  public string msg;
}
